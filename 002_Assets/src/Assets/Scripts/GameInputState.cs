public enum GameInputState
{
    PlayerInput,
    // the player is to act
    Default = PlayerInput,
    PlayerResolveEffect,
    AiInput,
    GameEnded
}
