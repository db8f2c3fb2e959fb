/// <summary>
/// Records where a card is going: the card-taking constructor copies its current loc, LocIdx and
/// owner's PlayerId, using -1 when the card has no owner.
/// </summary>
public class CardMovedRecord
{
    public CardMovedRecord()
    {
    }

    public CardMovedRecord(GameCard gc)
    {
        this.Card = gc;
        this.DestLoc = gc.loc;
        this.DestIdx = gc.LocIdx;
        this.PlayerIdx = gc.owner == null ? -1 : gc.owner.PlayerId;
    }

    public GameCard Card
    {
        get;
        set;
    }

    public CardLoc DestLoc
    {
        get;
        set;
    }

    public int DestIdx
    {
        get;
        set;
    }

    public int PlayerIdx
    {
        get;
        set;
    }
}
