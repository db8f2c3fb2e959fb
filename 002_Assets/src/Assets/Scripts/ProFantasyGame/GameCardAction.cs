/*
 * Describes one action a card offers: its type, display text and the ability holder it runs.
 */
using UnityEngine;

public class GameCardAction
{
    public GameCardActionType actionType;
    public string Description;
    public CardAbilityHolder AbilityHolder;

    public GameCardAction()
    {}

    public GameCardAction(GameCardActionType t, string desc, CardAbilityHolder holder)
    {
        this.actionType = t;
        this.Description = desc;
        this.AbilityHolder = holder;
    }
}
