/*
 * Defines card abilities that are read from XML, for a deck-building card game, along with the
 * selection and condition helpers they use. Most targeted abilities run in two phases:
 * GetSelection lists the legal cards and the minimum and maximum number that may be picked, and
 * Process then receives the chosen cards as CardAbilityInput entries and changes the GameState.
 * Each step goes through ctx.game and its ActionTaker, which moves, scraps or draws cards, shows
 * messages, and feeds the game log and the Tracker. A few abilities do not act directly and
 * instead push further effects or acquire rules onto the game, so their result comes later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualenia.Xml;
using UnityEngine;

/// <summary>
/// Puts exactly one chosen card from the current player's discard pile on top of their deck.
/// </summary>
public class FromDiscardToDeckTopAbility : TargetedCardAbility {
   [FromXml]
   public int MaxCost;

   public FromDiscardToDeckTopAbility() {
   }

   public override string GetDescription() {
      // A MaxCost of zero or less means there is no cost limit.
      if (MaxCost > 0) {
         return string.Format("Choose a card of cost {0} or less in your discard pile and put it on top of your deck.", MaxCost);
      } else {
         return "Put target card from your discard pile on top of your deck.";
      }
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      if (MaxCost > 0) {
         // With MaxCost 3, only discard cards whose tradeCost is 0 to 3 can be picked.
         return new TargetedCardSelection(this, ctx.card, 1, 1, ctx.game.currentPlayer.discard.Where(c => c.def.tradeCost <= MaxCost).ToList());
      } else {
         // The selection stores the list it is given, so here ValidTargets is the discard pile
         // list itself rather than a filtered copy.
         return new TargetedCardSelection(this, ctx.card, 1, 1, ctx.game.currentPlayer.discard);
      }
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      // Reads the game from the card, whereas the logging line below reads ctx.game.
      GameState s = ctx.card.game;

      foreach(CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is selecting " + input.SelectedCard.def.name);
         s.ActionTaker.ShowMessage(string.Concat("Salvage: ", input.SelectedCard.def.name), ctx, GameMessageType.Normal);
         s.ToTopDeck(input.SelectedCard);
      }
   }   
}

/// <summary>
/// Does not move any card itself. It queues a SelfReturnToTopDeckAbility with the same count and
/// tail limit for the current player, who picks the cards when that effect runs.
/// </summary>
public class FromHandToTopDeckAbility : CardAbility {
   [FromXml]
   public int value = 1;
   [FromXml]
   public int lastCardsOnly = -1;

   public FromHandToTopDeckAbility() {
   }

   public override string GetDescription() {
      return string.Concat(new object[]{"Return ", value, " card", (value == 1) ? string.Empty : "s", " to top deck"});
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;
      // The effect is created with a null source card.
      g.PushEffect(g.currentPlayer, new AbilityEffect(new SelfReturnToTopDeckAbility(value, lastCardsOnly), null), true);
   }
}

/// <summary>
/// Adds Value combat once for each card counted in the game's PendingScrapHandDiscard.
/// </summary>
public class GainCombatForEachScrapHandDiscardAbility : CardAbility {
   [FromXml]
   public int Value = 1;

   public GainCombatForEachScrapHandDiscardAbility() {
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;

      // The count is read once before the loop. With a count of 3 and a Value of 2, SetCombat runs
      // three times, and combat and the tracker each rise by 6.
      for (int i = 0, count = g.PendingScrapHandDiscard; i < count; i++) {
         g.SetCombat(g.CurrentPlayer, g.CurrentPlayer.combat + Value, ctx);
         ctx.game.Tracker.CombatGainedInThisTurn += Value;
      }
   }

   public override string GetDescription() {
      return "Gain 2 combat for each card scrapped from your hand or discard pile this turn.";
   }

}

/// <summary>
/// Built in code to carry out one pending acquire effect: it moves a card to the effect's
/// destination and plays the card if that destination is a base.
/// </summary>
public class MoveCardAbility : CardAbility {
   private GameCard targetCard;
   private CardLoc destination;
   private AcquireEffect acquireEffect;

   public MoveCardAbility(GameCard target, CardLoc dest, AcquireEffect acq) {
      targetCard = target;
      destination = dest;
      acquireEffect = acq;
   }
   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      // The effect is taken out of the game's acquireEffects list before the card is moved.
      targetCard.game.acquireEffects.Remove(acquireEffect);
      // The move reason depends on the destination, so the move is reported as the matching kind
      // of acquisition.
      CardMovedReason reason = GameStateLogic.GetAcquireReasonFromDest(destination);
      ctx.game.MoveCard(targetCard, destination, reason);
      if (destination == CardLoc.Base) {
         // A card that lands as a base is played at once, with no ability inputs.
         ctx.game.ProcessPlayCard(targetCard, CardAbilityInputMap.Empty, true);
      }
   }

   public override string GetDescription() {
      return "MoveCard";
   }
}


/// <summary>
/// Registers a rule for the next acquisition: cards that match acquireFilter go to destination.
/// Both fields must be present in the XML.
/// </summary>
public class NextAcquireAbility : CardAbility {
   [FromXml(IsRequired = true)]
   public AcquireEffectFilter acquireFilter;
   [FromXml(IsRequired = true)]
   public CardLoc destination;

   public NextAcquireAbility() {

   }

   /// <summary>
   /// Builds a new AcquireEffect on every read, so the effect used for the description and the
   /// effect added to the game are separate objects holding the same filter and destination.
   /// </summary>
   AcquireEffect effect {
      get { return new AcquireEffect(acquireFilter, destination); }
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;
      g.ActionTaker.ShowMessage(GetDescription(), ctx, GameMessageType.Normal);
      g.AddAcquireEffect(effect);
   }

   public override string GetDescription() {
      return AcquireEffectLogic.GetDescription(effect);
   }
}

/// <summary>
/// Splits work between the two players. currentEffect is queued for the current player and
/// otherEffect for the next player, both with this card as the source. A null field is skipped.
/// </summary>
class PushEffectAbility : CardAbility {
   public CardAbility currentEffect;
   public CardAbility otherEffect;

   public PushEffectAbility() {
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;

      if (currentEffect != null) {
         g.PushEffect(g.currentPlayer, new AbilityEffect(currentEffect, ctx.card));
      }
      if (otherEffect != null) {
         g.PushEffect(g.NextPlayer, new AbilityEffect(otherEffect, ctx.card));
      }
   }
}

/// <summary>
/// Lets the player discard up to Value cards from hand, other than the card using the ability, and
/// then draw as many as were discarded.
/// </summary>
public class RecycleAbility : TargetedCardAbility {
   [FromXml]
   public int Value;
   public RecycleAbility() {
   }

   public override string GetDescription() {
      return "Discard and Redraw up to " + Value + " card(s)";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      // The minimum is 0, so the player may choose to recycle nothing.
      return new TargetedCardSelection(this, ctx.card, 0, Value, ctx.game.currentPlayer.hand.Where(c => c != ctx.card).ToList());
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;

      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is selecting " + input.SelectedCard.def.name);
         g.ActionTaker.ShowMessage("Recycling " + input.SelectedCard.def.name, ctx, GameMessageType.Normal);
         g.DiscardCard(input.SelectedCard, CardMovedReason.Discard);
      }
      // Draws start only after every pick has been discarded, so a card just drawn can never be
      // one that is discarded here.
      for (int i = 0; i < inputs.Length; i++) {
         g.DrawCard(ctx.game.currentPlayer);
      }
   }
}

/// <summary>
/// Scraps one to Value cards from hand or discard pile, then acquires one explorer onto the deck
/// for each card scrapped.
/// </summary>
public class ScrapAcquireExplorerAbility : TargetedCardAbility {
   /// <summary>
   /// Has no FromXml attribute, so the XML loader does not set it, and it stays 1 unless code
   /// changes it.
   /// </summary>
   public int Value = 1;
   public ScrapAcquireExplorerAbility() {
   }

   public override string GetDescription() {
      return "Scrap a card from your hand or discard pile. If you do, you may put an explorer on top of your deck.";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      string desc = GetDescription();
      IEnumerable<GameCard> targets = ctx.game.CurrentPlayer.hand.Concat(ctx.game.CurrentPlayer.discard).Where(c => c != ctx.card);

      // The minimum is 1, so at least one card must be picked when this selection is shown.
      return new TargetedCardSelection(desc, 1, Value, targets.ToList(), this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState s = ctx.game;
      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(s.CurrentPlayer.name + " is scrapping " + input.SelectedCard.def.name);
         s.ScrapCard(input.SelectedCard);
      }
      for (int i = 0; i < inputs.Length; i++) {
         // Each pass takes whatever card is at index 0 of explorerRow and acquires it to the deck.
         s.AcquireCard(s.explorerRow[0], 0, CardLoc.Deck);
      }
   }
}

/// <summary>
/// Returns up to one base, owned by either player, to its owner's hand through ReturnToHand.
/// </summary>
public class ReturnTargetBaseAbility : TargetedCardAbility {
   public ReturnTargetBaseAbility() {
   }

   public override string GetDescription() {
      return "Return target base";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {

      // Puts the current player's real bases first, followed by the next player's real bases.
      return new TargetedCardSelection(this, ctx.card, 0, 1, ctx.game.currentPlayer.RealBases.Concat(ctx.game.NextPlayer.RealBases).ToList());
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      foreach(GameCard c in inputs.Select(i=>i.SelectedCard)) {
         ctx.game.ActionTaker.ShowMessage("Returning " + c.def.name, ctx, GameMessageType.Normal);
         ctx.game.ReturnToHand(c);
      }
   }
}

/// <summary>
/// Scraps up to Value cards from hand or discard pile, optionally only cards of certain factions,
/// then draws one card for each card scrapped.
/// </summary>
public class ScrapAndRedrawAbility : TargetedCardAbility {
   [FromXml]
   public int Value;
   [FromXml]
   public StarRealmsFaction[] ValidFactions;
   public ScrapAndRedrawAbility() {
   }

   public override string GetDescription() {
      return "Scrap up to " + Value + " cards, then redraw that many cards";
   }

   /// <summary>
   /// A null ValidFactions accepts every card. Otherwise a card needs at least one of the listed
   /// factions, so an empty array accepts none.
   /// </summary>
   protected bool IsValidFaction(GameCard gc) {
      return ValidFactions == null || ValidFactions.Any(x => gc.HasFaction(x));
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      string desc = GetDescription();

      IEnumerable<GameCard> targets = ctx.game.CurrentPlayer.hand.Concat(ctx.game.CurrentPlayer.discard).Where(c => c != ctx.card && IsValidFaction(c));

      return new TargetedCardSelection(desc, 0, Value, targets.ToList(), this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState s = ctx.game;
      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(s.CurrentPlayer.name + " is scrapping " + input.SelectedCard.def.name);
         s.ScrapCard(input.SelectedCard);
      }
      for (int i = 0; i < inputs.Length; i++) {
         s.DrawCard(s.currentPlayer);
      }
   }
}

/// <summary>
/// Scraps up to Count cards from the centre trade row and gives the player extra action time.
/// </summary>
public class ScrapCenterRowAbility : TargetedCardAbility {
   [FromXml]
   public int Count = 1;

   public ScrapCenterRowAbility() {
      // Sets Count again in the constructor, on top of the field initializer.
      Count = 1;
   }

   public ScrapCenterRowAbility(int c) {
      Count = c;
   }

   public override string GetDescription() {
      // A Count of 1 gives the singular text. Any other value gives the "up to" text.
      return Count == 1 ? "Scrap a card in the Trade Row" : "Scrap up to " + Count + " cards in the Trade Row";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      return new TargetedCardSelection(this, ctx.card, 0, Count, ctx.game.CenterRowCardList);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState g = ctx.game;

      GameCard[] targets = inputs.Select(inp => inp.SelectedCard).ToArray();

      foreach (GameCard target in targets) {
         // Each message carries a context built from the scrapped card, not from the card using
         // the ability.
         g.ActionTaker.ShowMessage("Scrap " + target.def.DisplayName, new GameContext(target), GameMessageType.Normal);
      }

      // All targets are scrapped in one call, after every message has been shown.
      g.ScrapCards(targets);
      // Adds the base action time plus one unit for each card scrapped. With a baseActionTime of 5
      // and two cards scrapped, extraBonusTime grows by 7. With no cards scrapped, it still grows
      // by the base time.
      g.extraBonusTime += g.baseActionTime + targets.Count();
   }
}

/// <summary>
/// Scraps up to value cards from the current player's discard pile. Picking none is allowed, and
/// that choice is written to the log.
/// </summary>
public class ScrapDiscardAbility : TargetedCardAbility {
   /// <summary>
   /// A private field marked FromXml, so its value can only come from XML or the initializer.
   /// </summary>
   [FromXml]
   int value = 1;

   public ScrapDiscardAbility() {
   }

   public override string GetDescription() {
      return value == 1 ? "Scrap a card from your discard pile" : String.Format("Scrap up to {0} cards from your discard pile", value);
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      string desc = GetDescription();
      IEnumerable<GameCard> targets = ctx.game.CurrentPlayer.discard.Where(c => c != ctx.card);

      return new TargetedCardSelection(desc, 0, value, targets.ToList(), this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState s = ctx.game;

      if (inputs.Length == 0) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is not scrapping any cards");
      }

      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is scrapping: " + input.SelectedCard.def.name);
         s.ScrapCard(input.SelectedCard);
      }
   }

}

/// <summary>
/// Scraps between MinCount and value cards from the current player's hand, never including the card
/// using the ability.
/// </summary>
public class ScrapHandAbility : TargetedCardAbility {
   [FromXml]
   public int value = 1;
   [FromXml]
   public int MinCount = 0;

   public ScrapHandAbility() {
   }

   public override string GetDescription() {
      return value == 1 ? "Scrap a card from your hand" : string.Format("Scrap up to {0} cards from your hand", value);
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      return new TargetedCardSelection(this, ctx.card, MinCount, value, ctx.game.currentPlayer.hand.Where(c=>c != ctx.card).ToList());
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState s = ctx.game;
      foreach (CardAbilityInput input in inputs) {
         s.ScrapCard(input.SelectedCard);
      }
   }

}

/// <summary>
/// Scraps up to value cards picked from the hand and discard pile together.
/// </summary>
public class ScrapHandDiscardAbility : TargetedCardAbility {
   [FromXml]
   public int value = 1;

   public ScrapHandDiscardAbility() {
   }

   public override string GetDescription() {
      return value == 1 ? "Scrap a card from your hand or discard pile" : string.Format("Scrap up to {0} cards from your hand or discard pile", value);
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      string desc = GetDescription();
      // Hand cards are listed before discard cards, and the card using the ability is left out.
      IEnumerable<GameCard> targets = ctx.game.CurrentPlayer.hand.Concat(ctx.game.CurrentPlayer.discard).Where(c => c != ctx.card);

      return new TargetedCardSelection(desc, 0, value, targets.ToList(), this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      GameState s = ctx.game;

      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is scrapping: " + input.SelectedCard.def.name);
         s.ScrapCard(input.SelectedCard);
      }
   }
}

/// <summary>
/// Asks the current player to choose one of their missions whose name is in missionNames, then
/// completes it.
/// </summary>
public class SelectMissionAbility : TargetedCardAbility {
   public string[] missionNames;

   public SelectMissionAbility(string[] missions) {
      missionNames = missions;
   }

   public override string GetDescription() {
      return description;
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      // Matches by definition name, so every copy of a listed mission can be chosen.
      IEnumerable<GameCard> targets = ctx.game.currentPlayer.mMissions.Where(c => missionNames.Contains(c.def.name));

      return new TargetedCardSelection(this, ctx.card, 1, 1, targets.ToList());
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      // Does nothing unless exactly one card was chosen.
      if (inputs.Length == 1) {
         GameCard mission = inputs[0].SelectedCard;
         // Passes the same inputs on to the completion ability, then hides the mission view and
         // logs the chosen mission.
         new CompleteMissionAbility(mission, false).Process(ctx, inputs);

         ctx.game.ActionTaker.HideMissions();
         GameLogScript.LogEntry(string.Format("Selected Mission: {0}", GameLogScript.ColorCardString(mission.def)));
      }
   }

   /// <summary>
   /// Shared by every instance and returned as the description.
   /// </summary>
   public static string description = "Select Mission to Complete";
}

/// <summary>
/// Forces the current player to discard Value cards from hand, optionally limited to the last
/// lastCardsOnly cards.
/// </summary>
public class SelfDiscardAbility : TargetedCardAbility {
   [FromXml]
   public int Value;
   public int lastCardsOnly = -1;

   public SelfDiscardAbility() {
   }
   public SelfDiscardAbility(int v, int lco = -1) {
      Value = v;
      lastCardsOnly = lco;
   }

   public override string GetDescription() {
      return "Discard " + Value + " cards";
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      // Reports the DiscardAtStart player variable, with the values 0 and Value, before any card
      // is discarded.
      ctx.game.ActionTaker.PlayerVarChanged(ctx.game.CurrentPlayer, PlayerVar.DiscardAtStart, 0, Value, ctx);
      if (inputs.Length == 0) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer + " is not discarding.");
      }

      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is discarding " + input.SelectedCard.def.name);
         ctx.game.ActionTaker.ShowMessage("Discarding " + input.SelectedCard.def.name, ctx, GameMessageType.Normal);
         ctx.game.DiscardCard(input.SelectedCard, CardMovedReason.Discard);
      }
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      // The count is capped at the hand size. With a Value of 2 and a hand of 1, min and max are
      // both 1, so the player must pick exactly that card.
      int v = Math.Min(Value, ctx.game.currentPlayer.hand.Count);
      // With a hand of 5 and a lastCardsOnly of 2, GetRange(3, 2) offers the last two cards. With
      // a hand of 1, it becomes GetRange(0, 1). A value of -1 offers the whole hand list.
      return new TargetedCardSelection(this, ctx.card, v, v, lastCardsOnly == -1 ? ctx.game.currentPlayer.hand : ctx.game.currentPlayer.hand.GetRange(Math.Max(0, ctx.game.currentPlayer.hand.Count - lastCardsOnly), Math.Min(lastCardsOnly, ctx.game.currentPlayer.hand.Count))); 
   }
}

/// <summary>
/// Makes the current player put Value cards from hand on top of their deck, using the same forced
/// count and tail limit as SelfDiscardAbility.
/// </summary>
public class SelfReturnToTopDeckAbility : TargetedCardAbility {
   [FromXml]
   public int Value;
   public int lastCardsOnly = -1;

   public SelfReturnToTopDeckAbility() {
   }

   public SelfReturnToTopDeckAbility(int v, int lco = -1) {
      Value = v;
      lastCardsOnly = lco;
   }

   public override string GetDescription() {
      return "Return " + Value + " cards";
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      if (inputs.Length == 0) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer + " is not returning.");
      }

      foreach (CardAbilityInput input in inputs) {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is returning " + input.SelectedCard.def.name);
         ctx.game.ActionTaker.ShowMessage("Returning " + input.SelectedCard.def.name, ctx, GameMessageType.Normal);
         ctx.game.ToTopDeck(input.SelectedCard);
      }
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      int v = Math.Min(Value, ctx.game.currentPlayer.hand.Count);
      // Min and max are both min(Value, hand size), so the player must return exactly that many
      // cards. An empty hand gives a selection of zero cards.
      return new TargetedCardSelection(this, ctx.card, v, v, lastCardsOnly == -1 ? ctx.game.currentPlayer.hand : ctx.game.currentPlayer.hand.GetRange(Math.Max(0, ctx.game.currentPlayer.hand.Count - lastCardsOnly), Math.Min(lastCardsOnly, ctx.game.currentPlayer.hand.Count)));
   }
}

/// <summary>
/// Groups several child abilities under one ability.
/// </summary>
public class SeqAbility : CardAbility {
   public SeqAbility() {
   }

   public SeqAbility(params CardAbility[] abs) {
      Abilities = abs;
   }

   /// <summary>
   /// Builds the copy through the base class, then replaces its child array with new per-game
   /// instances of each child, so the copy does not reuse the original child objects.
   /// </summary>
   public override CardAbility CreateInstance(GameState game) {
      SeqAbility result = base.CreateInstance(game) as SeqAbility;
      result.Abilities = result.Abilities.Select(x=>x.CreateInstance(game)).ToArray();
      return result;
   }

   public override string GetDescription() {
      string result = string.Empty;
      foreach (CardAbility ab in Abilities) {
         // Joins the child descriptions with ", ", for example "A, B". The separator is added only
         // when something has already been written, so an empty first description leaves no
         // leading comma.
         result = result + (result == string.Empty ? string.Empty : ", ") + ab.GetDescription();
      }
      return result;
   }

   public CardAbility[] Abilities;
}

/// <summary>
/// Shows a message taken from the XML, with no card context.
/// </summary>
class ShowMessageAbility : CardAbility {
   [FromXml]
   public string message;

   public ShowMessageAbility() {
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      ctx.game.ActionTaker.ShowMessage(message, null, GameMessageType.Normal);
   }
}

/// <summary>
/// Shuffles the current player's discard pile through the game's ShuffleDiscard.
/// </summary>
public class ShuffleDiscardAbility : CardAbility {
   public ShuffleDiscardAbility() {
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      ctx.game.ShuffleDiscard(ctx.game.CurrentPlayer);
   }

   public override string GetDescription() {
      return "Shuffle Discard into Deck";
   }

}

/// <summary>
/// Turns the card using the ability into a copy of any base in play, owned by either player. Cards
/// sharing its own definition name cannot be chosen.
/// </summary>
public class StealthBaseAbility : TargetedCardAbility {
   public StealthBaseAbility() {
   }

   public override string GetDescription() {
      return "Copy Target Base";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      // Collects bases from every player's Permanents, then leaves out any base with the same name
      // as the source card.
      List<GameCard> targets = ctx.game.players.SelectMany(p => p.Permanents).Where(c => c.def.cardType == CardType.Base && c.def.name != ctx.card.def.name).ToList();

      return new TargetedCardSelection(GetDescription(), 0, 1, targets, this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      // Only the first input is used. An empty input means the player chose not to copy.
      if (inputs.Length > 0) {
         CardAbilityInput input = inputs[0];
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " copied base " + inputs[0].SelectedCard.def.name);
         ctx.game.ActionTaker.ShowMessage("Copying " + input.SelectedCard.def.name, ctx, GameMessageType.Normal);
         // The steps run in this order: copy the target, add the Machine_Cult faction for the
         // turn, copy the image, then record the base name in the tracker.
         ctx.card.StealthCopy(input.SelectedCard);
         ctx.card.AddTempFaction(StarRealmsFaction.Machine_Cult);
         ctx.game.ActionTaker.CopyCardImage(ctx.card, input.SelectedCard);
         ctx.game.Tracker.StealthTowerCopiedBases.Add(input.SelectedCard.def.name);
      } else {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " did not copy any bases.");
      }
   }
}

/// <summary>
/// Turns the card using the ability into a copy of a ship the current player has already played
/// this turn, skipping cards with its own name.
/// </summary>
public class StealthShipAbility : TargetedCardAbility {
   public StealthShipAbility() {
   }

   public override string GetDescription() {
      return "Copy Target Played Ship";
   }

   public override TargetedCardSelection GetSelection(GameContext ctx) {
      List<GameCard> targets = ctx.game.currentPlayer.played.Where(c => c.def.cardType == CardType.Ship && c.def.name != ctx.card.def.name).ToList();
      return new TargetedCardSelection(GetDescription(), 0, 1, targets, this, ctx.card);
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      if (inputs.Length > 0) {
         CardAbilityInput input = inputs[0];
         ctx.game.ActionTaker.ShowMessage("Copying " + input.SelectedCard.def.name, ctx, GameMessageType.Normal);
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " selecting ship " + inputs[0].SelectedCard.def.name);
         ctx.card.StealthCopy(input.SelectedCard);
         ctx.game.ActionTaker.CopyCardImage(ctx.card, input.SelectedCard);
         // Unlike the base copy, this passes true when it adds the temporary Machine_Cult faction,
         // and it records nothing in the tracker.
         ctx.card.AddTempFaction(StarRealmsFaction.Machine_Cult, true);
      } else {
         GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is not copying any ships.");
      }
   }
}

/// <summary>
/// Holds everything the chooser needs for one targeted ability: the prompt, the allowed pick range,
/// the legal cards, the ability, and the source card.
/// </summary>
public class TargetedCardSelection {
   public TargetedCardSelection(string message, int minCount, int maxCount, List<GameCard> targets,
      CardAbility ability, GameCard card) {
      Ability = ability;
      Message = message;
      MinCount = minCount;
      MaxCount = maxCount;
      ValidTargets = targets;
      Card = card;
   }

   /// <summary>
   /// Takes its prompt from the ability's own GetDescription instead of from a given message.
   /// </summary>
   public TargetedCardSelection(CardAbility ability, GameCard card, int minCount, int maxCount, List<GameCard> targets)
   {
      Ability = ability;
      Message = ability.GetDescription();
      MinCount = minCount;
      MaxCount = maxCount;
      ValidTargets = targets;
      Card = card;
   }

   public string Message;
   public CardAbility Ability;
   public GameCard Card;
   /// <summary>
   /// Both constructors overwrite these default values.
   /// </summary>
   public int MaxCount = 1;
   public int MinCount = 1;
   public List<GameCard> ValidTargets = new List<GameCard>();
}

/// <summary>
/// Base class for abilities that need chosen cards. Subclasses decide the legal targets and the
/// pick range.
/// </summary>
public abstract class TargetedCardAbility : CardAbility {
   abstract public TargetedCardSelection GetSelection(GameContext ctx);

   /// <summary>
   /// Builds a full selection only to count its targets. It ignores MinCount, so it returns false
   /// when the list is empty even if the minimum is zero.
   /// </summary>
   public bool HasValidTargets(GameContext ctx) {
      TargetedCardSelection selection = GetSelection(ctx);
      return selection.ValidTargets.Count > 0;
   }
}

/// <summary>
/// Marks the given faction as a global ally for the game, through AddGlobalAlly.
/// </summary>
public class TriggerAllyAbility : CardAbility {
   [FromXml]
   public StarRealmsFaction Faction;
   public TriggerAllyAbility() {
   }

   public TriggerAllyAbility(StarRealmsFaction f) {
      Faction = f;
   }

   public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
      ctx.game.AddGlobalAlly(Faction);
   }
}

/// <summary>
/// Decides whether the condition on a card ability currently holds for the player whose turn it is.
/// </summary>
public static class CardAbilityConditionExt
{

   public static bool IsMet(this CardAbilityCondition cond, IGameState state)
   {
      // Base counts use RealBaseCount. An opponent check compares against the player returned by
      // GetOppPlayer for the current player.
      switch (cond)
      {
         case CardAbilityCondition.None:
            return true;
         case CardAbilityCondition.BasePlayed:
            return state.BasesPlayedThisTurn > 0;
         case CardAbilityCondition.Min1Base:
            return state.CurrentPlayer.RealBaseCount > 0;
         case CardAbilityCondition.Min2Bases:
            return state.CurrentPlayer.RealBaseCount >= 2;
         case CardAbilityCondition.Min3Bases:
            return state.CurrentPlayer.RealBaseCount >= 3;
         case CardAbilityCondition.OppMin1Base:
            return state.GetOppPlayer(state.CurrentPlayer).RealBaseCount >= 1;
         case CardAbilityCondition.OppMin2Bases:
            return state.GetOppPlayer(state.CurrentPlayer).RealBaseCount >= 2;
         case CardAbilityCondition.Min1Trade:
            return state.CurrentPlayer.trade >= 1;
      }

      // Any condition without a case here throws, and the exception message is the enum name.
      throw new ArgumentException(cond.ToString());
   }
}

/// <summary>
/// Records one ability input as numbers only: an ability id, a selected index, and a selected card
/// id.
/// </summary>
public class CardAbilityInputRec {
   public int AbilityId;

   public int SelectedIndex;

   public int SelectedCardId;

   public CardAbilityInputRec() {
      
   }
}
