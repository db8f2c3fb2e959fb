public enum GameInputState
{
    Default,
    PlayerInput,
    PlayerResolveEffect,
    AiInput,
    GameEnded
}
