// So many copies of a card.
public class CardQty
{
    public int qty;
    public string card;
}
