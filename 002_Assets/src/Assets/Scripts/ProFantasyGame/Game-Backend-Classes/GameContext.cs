public class GameContext
{
    /// <summary>
    /// Every constructor except the parameterless one sets game.
    /// </summary>
    public GameCard card;       // Card for which the ability is being run
    public GameState game;      // The current game state
    public CardAbility ability; // The ability being run.
    public string source;       // Where the ability came from

    public GameContext()
    {}

    public GameContext(GameState game)
    {
        this.game = game;
    }

    public GameContext(IGameState game)
    {
        // Left null when the IGameState is not a GameState.
        this.game = game as GameState;
    }
    public GameContext(GameState game, GameCard gc)
    {
        this.game = game;
        card = gc;
    }

    public GameContext(GameCard c)
    {
        this.card = c;
        // The card must not be null; its own game is used.
        game = c.game;
    }

    public GameContext(GameCard c, string src, CardAbility obj = null)
    {
        card = c;
        source = src;
        ability = obj;
        game = c.game;
    }
}
