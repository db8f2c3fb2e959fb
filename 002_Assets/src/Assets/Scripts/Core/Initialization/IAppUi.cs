/*
 * The view interface that game logic calls into. It carries notices of moved cards, turns, player
 * values, effects and the end of the game, along with changes to card images, mission display and
 * input state. IsAnimating lets callers ask whether the view is still busy.
 */
using System.Collections.Generic;

// The view that ViewActions and the game controllers drive.
public interface IAppUi
{
    bool IsAnimating { get; }

    void CardsMoved(List<CardMovedRecord> records, CardMovedReason reason);
    void EndGame(GamePlayer winner, EndGameReason reason);
    void PlayerEffectChanged(GamePlayer player);
    void PlayerTurnChanged(GamePlayer turnPlayer);
    void PlayerVarChanged(GamePlayer player, PlayerVar playerVar, int newVal, int old, GameContext ctx);
    void ShowMessage(string title, GameContext ctx, GameMessageType msgType);

    void ChangeCardFaction(GameCard card, StarRealmsFaction faction);
    void ChangeCardOnTable(GameCard card, bool showFlip);
    void CopyCardImage(GameCard card, GameCard copy, bool showFlip);
    void ReplaceCard(GameCard oldCard, GameCard newCard);
    void AnimateFoilCard(GameCard card);
    void SetCardFoilOrDefault(GameCard card);
    void RevealMission(GameCard card, bool animate);
    void HideMissions();
    void ShowLocalMissions(bool showBackdrop);
    void ShowRemoteMissions(bool showBackdrop);

    void NullInput();
    void StandardInput();
    void ResolveEffects();
}
