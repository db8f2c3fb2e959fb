/// <summary>
/// The names of the sound effects, with NONE meaning no sound.
/// </summary>
public enum SoundEffectName
{
    NONE,
    Click,
    ElevatorDing
}
