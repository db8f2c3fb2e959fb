/*
 * Runs each move through the base controller first, then serializes it and passes the text to
 * SaveMoveFunc, which does nothing until replaced.
 */
using System;

public class SaveGameController : BaseGameController
{
    [NonSerialized]
    public Action<string> SaveMoveFunc = s => { };
    GameMoveJsonSerializer mSerializer = new GameMoveJsonSerializer();

    public override void ExecuteMove(GameMove move)
    {
        base.ExecuteMove(move);
        SaveMoveFunc(mSerializer.Serialize(move));
    }
}
