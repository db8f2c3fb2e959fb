/// <summary>
/// The four kinds of action taken with a card: play, acquire, attack, ability.
/// </summary>
public enum GameCardActionType
{
    Play,
    Acquire,
    Attack,
    Ability
}
