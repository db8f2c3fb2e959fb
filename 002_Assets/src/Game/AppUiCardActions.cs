/*
 * Turns the human player's gestures on cards into game moves. Entry points such as PlayCard,
 * UseCardAbility and ResolveEffect collect the inputs an ability needs through choice or selection
 * input modes. Each prompt's callback extends a CardAbilityInputMap and opens the next prompt.
 * Only when no input is left is input cleared and one move handed to the game controller.
 * Cancelling at any prompt runs the caller's cancel callback, which for a freshly played card
 * animates it back to hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;
using Logger = com.belvaro.QualeniaLogger;

public class AppUiCardActions : MonoBehaviour
{
    #region Singleton: Instance

    /// <summary>
    /// The instance is found by searching the scene on first access. While none exists the field
    /// stays null, and the search repeats on every access.
    /// </summary>
    private static AppUiCardActions _instance;

    public static AppUiCardActions Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (AppUiCardActions) FindObjectOfType(typeof(AppUiCardActions));
            }

            return _instance;
        }
    }

    #endregion Singleton: Instance

    private readonly QualeniaLog mLogger = QualeniaLogger.GetLog("AppUiCardActions");

    #region UI Elements

    public CardsListZoomer cardsListZoomer;

    public SelectCardPreInputMode selectInputMode;
    public ChoiceEffectInputMode choiceEffectInputMode;
    /// <summary>
    /// GetAbilityChoiceInput returns the image handler only when every menu texture it looks for
    /// exists; otherwise it returns the button handler.
    /// </summary>
    public ChoiceHandlerBase imagesChoiceInputMode;
    public ChoiceHandlerBase buttonsChoiceInputMode;
    public DiscardCardInputMode discardInputMode;

    #endregion UI Elements

    #region Player Actions

    /// <summary>
    /// A play-all error is shown and nothing runs. Otherwise a single move plays every listed card.
    /// </summary>
    public void PlayAll()
    {
        PlayAllResult result = PlayAllLogic.GetPlayAllCards(AppUi.Instance.game);

        if (result.error != null)
        {
            AppUi.Instance.ShowMessage(result.error);
            return;
        }

        AppUi.Instance.NullInput();
        AppUi.Instance.gameController.ExecuteMove(new PlayAll2Move(result.cards));
    }

    /// <summary>
    /// If the player still holds an ability that could destroy this base, a confirmation comes
    /// first, and the attack move is executed only from its confirm callback.
    /// </summary>
    public void AttackCard(GameObject tgt)
    {
        var c = tgt.GetComponent<CardScript>();
        GameCard gameCard = tgt.GetComponent<CardScript>().card;

        String check = AttackCardLogic.CanAbilityDestroyCard(gameCard.game, gameCard);
        if (check != null)
        {
            AppUi.Instance.Prompt("You have an ability that can destroy the base. Continue to use your combat?", 
                "Use Combat", "Cancel",
                () =>
                {
                    AppUi.Instance.gameController.ExecuteMove(new AttackCardMove(gameCard));
                });
        }
        else
        {
            AppUi.Instance.NullInput();
            AppUi.Instance.gameController.ExecuteMove(new AttackCardMove(gameCard));
        }
    }

    public void AttackOpponent()
    {
        AppUi.Instance.NullInput();
        // The null target is what AttackOpponent passes instead of a base card.
        AppUi.Instance.gameController.ExecuteMove(new AttackCardMove(null));
    }

    public void AcquireCard(GameCard gc)
    {
        AppUi.Instance.NullInput();
        AppUi.Instance.gameController.ExecuteMove(new AcquireCardMove(gc));
    }

    public void AcquireCard(GameObject go)
    {
        var c = go.GetComponent<CardScript>();
        AcquireCard(c.card);
    }

    /// <summary>
    /// A card with no ability holder is played at once with an empty input map. Otherwise the card
    /// is first shown in the played area, and the move runs only after UseCardAbility has gathered
    /// all inputs.
    /// </summary>
    public void PlayCard(GameCard gameCard, GameCardAction cardAction)
    {
        if (cardAction.AbilityHolder == null)
        {
            mLogger.Log("PlayCard no ability");
            AppUi.Instance.NullInput();
            AppUi.Instance.gameController.ExecuteMove(new PlayCardMove(gameCard, new CardAbilityInputMap()));
            return;
        }
        
        // This record is used only by the cancel paths below, to move the card back to hand.
        CardMovedRecord returnCardRecord = new CardMovedRecord(gameCard);
        // Input is pushed to null around the animation call and popped right after, which restores
        // the previous handler.
        AppUi.Instance.PushNullInput();
        AppUi.Instance.CardsMoved(new List<CardMovedRecord>()
            {
                new CardMovedRecord { Card = gameCard, DestIdx = -1, DestLoc = CardLoc.Played, PlayerIdx = gameCard.owner.PlayerId },
            },
            CardMovedReason.PlayShip
        );
        AppUi.Instance.PopInputHandler();

        // A Stealth Needle with no ship in play has nothing to copy, so the player confirms first.
        // The Prompt's last callback is the decline path and returns the card to hand.
        var isNeedleAndNoShips = gameCard.def.name == "Stealth Needle" && !gameCard.owner.InPlay.Any(c => c.def.IsShip);
        if (isNeedleAndNoShips) 
        {
            AppUi.Instance.Prompt("You don't have any ships to copy. Continue to play Stealth Needle?", 
                "Play It", "Cancel",
                () => {
                    UseCardAbility(gameCard, true, cardAction.AbilityHolder, CardAbilityInputMap.Empty,
                        (CardAbilityInputMap inputMap) => {
                            PlayCardMove mv = new PlayCardMove(gameCard,inputMap);
                            AppUi.Instance.NullInput();
                            AppUi.Instance.gameController.ExecuteMove(mv);                            
                        }
                        , delegate {
                            // GameCards that are played and planned to go back to hand need this extra exit
                            AppUi.Instance.PushNullInput();
                            AppUi.Instance.CardsMoved(new List<CardMovedRecord>() {
                                        returnCardRecord,
                                    },
                                CardMovedReason.ReturnToHand);
                            AppUi.Instance.PopInputHandler();            
                        });
                }, () => {
                    // GameCards that are played and planned to go back to hand need this extra exit
                    AppUi.Instance.PushNullInput();
                    AppUi.Instance.CardsMoved(new List<CardMovedRecord>()
                    {
                        returnCardRecord,
                    },
                        CardMovedReason.ReturnToHand);
                    AppUi.Instance.PopInputHandler();
                });
        }
        else {
            UseCardAbility(gameCard, true, cardAction.AbilityHolder, CardAbilityInputMap.Empty,
                (CardAbilityInputMap inputMap) =>
                {
                    PlayCardMove mv = new PlayCardMove(gameCard,inputMap);
                    AppUi.Instance.NullInput();
                    AppUi.Instance.gameController.ExecuteMove(mv);
                }
                , delegate {
                    // GameCards that are played and planned to go back to hand need this extra exit
                    AppUi.Instance.PushNullInput();
                    AppUi.Instance.CardsMoved(new List<CardMovedRecord>()
                       {
                           returnCardRecord,
                       },
                       CardMovedReason.ReturnToHand);
                    AppUi.Instance.PopInputHandler();
                });
        }
    }

  /// <summary>
  /// Lets the needle borrow the chosen ship. card.def is swapped to the ship's definition while
  /// that ship's Play ability collects its inputs. Both completion and cancel restore the original
  /// definition and rewind the ability-instance counter to the peeked value, so the ids used by
  /// instances created here are handed out again afterwards.
  /// </summary>
  private void HandleStealthShip(GameContext ctx, CardAbility ability, CardAbilityInput[] inputs, CardAbilityInputMap inputMap, Action<CardAbilityInputMap> onComplete, Action onCancel) {
    GameCard card = ctx.card; // This is the Stealth Needle
    
    int resetId = ctx.game.PeekNextAbilityInstanceId();

    // Apply an instance of the selected ship's play ability to the needle
    GameCard selectedCard = inputs[0].SelectedCard;
    // Select is lazy, so FirstOrDefault stops creating instances once it reaches the first
    // Play-triggered one.
    var abilities = selectedCard.Abilities.Select(abc => abc.CreateInstance(ctx.game));
    CardAbilityHolder targetHolder = abilities.FirstOrDefault(abc => abc.trigger == CardAbilityTrigger.Play);
    
    GameCardDef origdef = card.def;
    card.def = selectedCard.def;

    UseCardAbility(ctx.card, true, targetHolder, inputMap,
      (pInputMap) => {
        card.def = origdef; // Reset the card's ability
        ctx.game.ResetNextAbilityInstanceId(resetId);
        onComplete(pInputMap);
      },
      () => {
        card.def = origdef; // Reset the card's ability
        ctx.game.ResetNextAbilityInstanceId(resetId);
        onCancel();
      }
    );
  }

  /// <summary>
  /// Asks the map for the next ability still needing input and passes the finished map to
  /// onComplete when none remains. Otherwise it shows a selection and calls itself again with the
  /// extended map.
  /// </summary>
  private void GetCardInputs(GameCard gameCard, bool autoZeroTargets, CardAbility ability, CardAbilityInputMap inputMap, 
      Action<CardAbilityInputMap> onComplete, Action onCancel) {

    GameContext ctx = new GameContext(gameCard);

    CardAbility ab = inputMap.GetNextInputRequired(ability, ctx);
    if (ab == null) {
      // Complete the Items
      onComplete(inputMap);
      return;
    }

    if (ab is TargetedCardAbility) {
      TargetedCardAbility tca = ab as TargetedCardAbility;
      
      TargetedCardSelection selection = tca.GetSelection(ctx);
      // When autoZeroTargets is false, the selection is shown even if it has no valid targets.
      if (autoZeroTargets && selection.ValidTargets.Count == 0) {
        // We have an empty list, just add the inputs and continue
        GetCardInputs(gameCard, autoZeroTargets, ability, inputMap.AddInput(ab), onComplete, onCancel);
      } else {
        selectInputMode.PushInput(selection, (inputs) =>
        {
          // We need to check this before adding to inputs below since we actually return an empty input for skipped abilities
          // We only are interested in actual use of Stealth Ships
          bool isShip = ab is StealthShipAbility && inputs.Length > 0;
          
          CardAbilityInputMap newInputMap = inputMap.AddInput(tca, inputs);
          // HandleStealthShip finishes through onComplete itself, so GetCardInputs is not called
          // again on this path.
          if (isShip) {
            HandleStealthShip(ctx, ability, inputs, newInputMap, onComplete, onCancel);
          } else {
            // Standard return
            GetCardInputs(gameCard, autoZeroTargets, ability, newInputMap, onComplete, onCancel);
          }
        }, onCancel);
      }
    } else {
      // Only targeted abilities can be prompted; any other required input throws.
      throw new UnityException("Unable to handle " + ab);
    }
  }

  /// <summary>
  /// Choice titles A and B need textures menu/A and menu/B. The first missing one is logged and
  /// selects buttons.
  /// </summary>
  public ChoiceHandlerBase GetAbilityChoiceInput(CardAbility effect) {
    ChoiceAbility altEffect = effect as ChoiceAbility;
    for (int i = 0; i < altEffect.Choices.Length; i++)
    {
        var texturePath = string.Format("menu/{0}", altEffect.Choices[i].Title);
        if (Resources.Load<Texture2D>(texturePath) == null)
        {
            Logger.Log("Defaulting to buttons as unable to find " + texturePath);
            return buttonsChoiceInputMode;
        }
    }
    return imagesChoiceInputMode;
  }
  
  /// <summary>
  /// For a choice ability, each choice i needs menu/&lt;card&gt;-choice&lt;i&gt; or, failing that,
  /// menu/&lt;title&gt;. For other holders the postfix comes from menuPostfix or the trigger, and
  /// images are used only when menu/&lt;card&gt;-&lt;postfix&gt; exists.
  /// </summary>
  public ChoiceHandlerBase GetAbilityChoiceInput(GameCard gameCard, CardAbilityHolder holder) {
    if (holder.effect is ChoiceAbility) {
      ChoiceAbility altEffect = holder.effect as ChoiceAbility;
      for (int i = 0; i < altEffect.Choices.Length; i++) {
        var texturePath = string.Format("menu/{0}-choice{1}", gameCard.def.name, i);
        if (Resources.Load<Texture2D>(texturePath) == null) 
        {
          texturePath = string.Format("menu/{0}", altEffect.Choices[i].Title);
          if (Resources.Load<Texture2D>(texturePath) == null) {
              Logger.Log("Defaulting to buttons as unable to find " + texturePath);
              return buttonsChoiceInputMode;
          }
        }
      }

      return imagesChoiceInputMode;
    }
    
    string postfix = holder.menuPostfix;
    if (string.IsNullOrEmpty(postfix)) {
      switch (holder.trigger) {
        case CardAbilityTrigger.Action:
          postfix = "action";
          break;
        case CardAbilityTrigger.Scrap:
          postfix = "scrap";
          break;
        case CardAbilityTrigger.Ally:
          postfix = "ally";
          break;
        case CardAbilityTrigger.Mission:
            postfix = "mission";
            break;
        default:
            // We default to buttons - this is also triggered for "play" for ships that can appear where an Action can (e.g. tradeships)
            return buttonsChoiceInputMode;
      }
    }
    
    
    if (Resources.Load<Texture2D>(string.Format("menu/{0}-{1}", gameCard.def.name, postfix)) == null) {
      return buttonsChoiceInputMode;
    }

    return imagesChoiceInputMode;
  }

  /// <summary>
  /// A null holder returns without calling either callback. Action, Scrap and Ally triggers and
  /// choice effects are shown in a choice handler first. For a choice effect, the picked index is
  /// stored and the chosen sub-ability drives the remaining inputs. For the other triggers, any
  /// selection only confirms use of the holder's effect. Other triggers, such as Play, go straight
  /// to input gathering.
  /// </summary>
  public void UseCardAbility(GameCard gameCard, bool autoZeroTargets, CardAbilityHolder holder, CardAbilityInputMap inputMap, 
      Action<CardAbilityInputMap> onComplete, Action onCancel) {
    if (holder == null) {
      return;
    }

    bool shouldPrompt = holder.trigger == CardAbilityTrigger.Action 
      || holder.trigger == CardAbilityTrigger.Scrap
      || holder.trigger == CardAbilityTrigger.Ally
      || holder.effect is ChoiceAbility;
    if (shouldPrompt) {
      // Prompt
      ChoiceHandlerBase cb = GetAbilityChoiceInput(gameCard, holder);
      if (holder.effect is ChoiceAbility) {
        // Choice handler based on effects
        cb.selectionDelegate = (sel) => {
          CardAbility ab = (holder.effect as ChoiceAbility).Choices[sel].Ability;
          // The index is stored against the choice effect itself, ahead of the sub-ability's own
          // inputs.
          CardAbilityInputMap newInputMap = inputMap.AddInput(holder.effect, new CardAbilityInput(sel, null));
          GetCardInputs(gameCard, autoZeroTargets, ab, newInputMap, onComplete, onCancel);
        };
        cb.cancelDelegate = () => {
          onCancel?.Invoke();
        };
        
        cb.Show(gameCard, holder);
      } else {
        // Choice handler based on instance
        cb.selectionDelegate = (sel) => {
          GetCardInputs(gameCard, autoZeroTargets, holder.effect, inputMap, onComplete, onCancel);
        };
        cb.cancelDelegate = () => {
          onCancel?.Invoke();
        };
        
        cb.Show(gameCard, holder);
      }
    } else {
      // Just use the first ability
      GetCardInputs(gameCard, autoZeroTargets, holder.effect, inputMap, onComplete, onCancel);
    }
  }

  /// <summary>
  /// Used for abilities of cards already in play. autoZeroTargets is false, so empty selections are
  /// still shown. The move carries the holder's id, and cancelling does nothing.
  /// </summary>
  public void UseCardAbility(GameCard gameCard, GameCardAction cardAction) {
    UseCardAbility(gameCard, false, cardAction.AbilityHolder, CardAbilityInputMap.Empty, (inputMap) => {
      HandleScrapWarning(cardAction.AbilityHolder, gameCard, () => {
      // Completed
      AppUi.Instance.NullInput();
      AppUi.Instance.gameController.ExecuteMove(new UseAbilityMove(gameCard, inputMap, cardAction.AbilityHolder.CardAbilityHolderId));
      });
    }, () => {
    });
  }

  /// <summary>
  /// Scrapping a card whose current definition differs from its original one needs confirmation,
  /// and the prompt names the original card. Any other case runs scrapFunc directly.
  /// </summary>
  private void HandleScrapWarning(CardAbilityHolder holder, GameCard card, Action scrapFunc) {
    if (holder.trigger == CardAbilityTrigger.Scrap && card.origDef != null && card.def.name != card.origDef.name) {
      AppUi.Instance.Prompt(
          $"Are you sure you want to scrap {card.origDef.name}?",
          "OK", "Cancel",
          scrapFunc);
      return;
    }

    scrapFunc();
  }

  /// <summary>
  /// Uses the first Ability action the game offers for the card and does nothing when there is
  /// none.
  /// </summary>
  public void UseCardAbility(GameCard gameCard) {
    var actions = gameCard.game.GetCardActions(gameCard);
    var action = actions.FirstOrDefault(a => a.actionType == GameCardActionType.Ability);
    if (action == null) {
      return;
    }

    UseCardAbility(gameCard, action);
  }

  public void UseCardAbility(GameObject o) {
    CardScript c = o.GetComponent<CardScript>();
    if (c != null) {
      UseCardAbility(c.card);
    }
  }

  #endregion Player Actions

  /// <summary>
  /// Runs the card's first Play action; a card without one throws.
  /// </summary>
  public void DragToPlay(GameObject c)
  {
    var gameCard = c.GetComponent<CardScript>().card;
      
      GameCardAction[] cas = AppUi.Instance.game.GetCardActions(gameCard);
      for (int i = 0; i < cas.Length; i++)
      {
        if (cas[i].actionType == GameCardActionType.Play)
        {
          PlayCard(gameCard, cas[i]);
          return;
        }
      }

      throw new Exception("Played card does not have Play action");
  }

  /// <summary>
  /// The Acquire action is only checked for existence, because AcquireCard builds its own move from
  /// the card.
  /// </summary>
  public void DragToAcquire(GameObject c)
  {
            var gameCard = c.GetComponent<CardScript>().card;
            
            GameCardAction[] cas = AppUi.Instance.game.GetCardActions(gameCard);
            for (int i = 0; i < cas.Length; i++)
            {
                if (cas[i].actionType == GameCardActionType.Acquire)
                {
                  this.AcquireCard(gameCard);
                  return;
                }
            }

            throw new Exception("Played card does not have Acquire action");
  }

  #region Card Effect Actions

  /// <summary>
  /// Choice effects go through ResolveChoiceEffect. Self-discards go through the discard mode,
  /// which must collect the selection's minimum count. Other targeted effects use the selection
  /// mode with no cancel callback. Each path ends with a ResolveEffectMove built from an empty map,
  /// and any other ability kind throws.
  /// </summary>
  public void ResolveEffect(AbilityEffect effect) {
    CardAbility ability = effect.Effect;
    if (ability is ChoiceAbility) {
      // Push ResolveChoiceEffect to handle this
      ResolveChoiceEffect(effect, (CardAbilityInputMap inp) => {
        AppUi.Instance.NullInput();
        AppUi.Instance.gameController.ExecuteMove(new ResolveEffectMove(inp));
      }, () => {
        // Cancelled, nothing to do
      });
    } else if (ability is SelfDiscardAbility) {
      // Use Discard Input Mode for this
      SelfDiscardAbility discardAb = ability as SelfDiscardAbility;
      TargetedCardSelection tcs = discardAb.GetSelection(new GameContext(AppUi.Instance.game, effect.Source));
      discardInputMode.anchor.SetAnchors("top"); // Ensure the lifted panel will cover up the screen
      AppUi.Instance.cardSystem.PushInputMode(() =>
        discardInputMode.Initialize(AppUi.Instance.cardSystem, tcs.ValidTargets, tcs.MinCount, (IEnumerable<GameCard> items) => {
          // Each discarded card becomes one input, in the order the discard mode returned them.
          CardAbilityInputMap newInputMap = CardAbilityInputMap.Empty.AddInput(ability, items.Select(gc => new CardAbilityInput(gc)).ToArray());
          AppUi.Instance.NullInput();
          AppUi.Instance.gameController.ExecuteMove(new ResolveEffectMove(newInputMap));
        }
      ), nameof(DiscardCardInputMode));
    } else if (ability is TargetedCardAbility) {
      TargetedCardSelection tcs = null;
      TargetedCardAbility tca = ability as TargetedCardAbility;
      tcs = tca.GetSelection(new GameContext(AppUi.Instance.game, effect.Source));

      // Use Select Input Mode for this
      selectInputMode.PushInput(tcs, (inputs) => {
        CardAbilityInputMap newInputMap = CardAbilityInputMap.Empty.AddInput(ability, inputs);
        AppUi.Instance.NullInput();
        AppUi.Instance.gameController.ExecuteMove(new ResolveEffectMove(newInputMap));
      }, null);
    } else {
      throw new Exception("Expecting effect to be targeted/choice ability, received " + ability);
    }
  }

  /// <summary>
  /// Only effects whose title starts with "mission" (ordinal, case-sensitive) use a choice handler
  /// here, shown through ShowMission. The rest push choiceEffectInputMode, and on that path neither
  /// onComplete nor onCancel is called.
  /// </summary>
  private void ResolveChoiceEffect(AbilityEffect effect, Action<CardAbilityInputMap> onComplete, Action onCancel) {
    CardAbilityInputMap priorInput = CardAbilityInputMap.Empty;
    if (effect.Effect.title != null && effect.Effect.title.StartsWith("mission", StringComparison.Ordinal)) {

      ChoiceHandlerBase cb = GetAbilityChoiceInput(effect.Effect);
      cb.selectionDelegate = (sel) => {
        CardAbility ab = (effect.Effect as ChoiceAbility).Choices[sel].Ability;
        CardAbilityInputMap newInputMap = priorInput.AddInput(effect.Effect, new CardAbilityInput(sel, null));
        GetCardInputs(effect.Source, true, ab, newInputMap, onComplete, onCancel);
      };
      cb.cancelDelegate = () => {
        onCancel?.Invoke();
      };
          
      cb.ShowMission(effect.Source, effect.Effect);
    } else {   
      AppUi.Instance.cardSystem.PushInputMode(choiceEffectInputMode);
    }
  }



  #endregion Card Effect Actions
}
