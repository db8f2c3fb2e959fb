/// <summary>
/// A test on one card; it returns true when the card passes the filter.
/// </summary>
public delegate bool GameCardFilterDelegate(GameCard card);
