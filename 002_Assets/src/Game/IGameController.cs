// What runs a game: BaseGameController and its subclasses.
public interface IGameController
{
}
