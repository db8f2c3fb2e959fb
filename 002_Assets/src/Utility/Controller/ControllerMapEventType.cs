// what a button of the game controller means on the screen
public enum ControllerMapEventType
{
    Up,
    Down,
    Left,
    Right,
    Button2,
    Button3,
    Button4,
    RightTrigger
}
