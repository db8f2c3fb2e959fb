// what a controller button stands for: the four directions, the buttons beside the one that submits, the right trigger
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
