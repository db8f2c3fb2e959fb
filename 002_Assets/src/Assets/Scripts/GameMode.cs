/// <summary>
/// How a game is run; SinglePlayer is the zero, default value.
/// </summary>
public enum GameMode
{
    SinglePlayer,
    PassAndPlay,
    MultiHost,
    MultiClient,
    AiVsAi
}
