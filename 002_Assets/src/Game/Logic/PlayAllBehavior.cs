// ordered: PlayAllLogic.calcMax takes the highest
public enum PlayAllBehavior
{
    Play,
    Stay,
    Block
}
