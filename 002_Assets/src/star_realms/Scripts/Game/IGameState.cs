/*
 * Declares the game state the way moves, rule helpers and the AI reach it: read-only views of
 * players, the tracker, the campaign and the rows, lookups for players and cards, cost and attack
 * queries, and the commands that play, acquire, attack, use abilities, resolve effects, end a
 * turn, concede and end the game.
 */
using System.Collections.Generic;

// What GameState offers to the moves, the rules helpers and the AI.
public interface IGameState
{
	GamePlayer CurrentPlayer { get; }
	GamePlayer NextPlayer { get; }
	GameTracker Tracker { get; }
	CampaignSetter Campaign { get; }
	int BasesPlayedThisTurn { get; }
	bool missionActivatedThisTurn { get; }
	List<GameCard> GetCenterRowCardList { get; }
	List<GameCard> ExplorerRow { get; }

	GamePlayer GetOppPlayer(GamePlayer pl);
	GamePlayer GetPlayer(int playerId);
	GameCard FindCard(int cardid);
	int GetAcquireCost(GameCard gc);
	List<GameCard> GetAttackableCards(GamePlayer pl, int combat);
	bool IsPlayerAttackable(GamePlayer pl);

	void PlayCard2(GameCard gc, CardAbilityInputMap input);
	void PlayAll();
	void PlayAll2(IEnumerable<GameCard> cards);
	void AcquireCard(GameCard gc);
	void AttackCard(GameCard gc);
	void UseAbilityHolder(GameCard gc, CardAbilityHolder holder, CardAbilityInputMap input);
	void ResolveEffect(CardAbilityInputMap input);
	void EndTurn();
	void Concede(GamePlayer pl);
	void SetTimeoutWinner(GamePlayer pl);
	void EndGame(GamePlayer winner, EndGameReason reason);
}
