/// <summary>
/// Holds one game entry: id, timing, opponent name, the mmdata and clientdata strings, the end
/// reason, whether it was won and whether the player must act.
/// </summary>
public class ListActivityGame {
	public int gameid { get; set; }
	public ListActivityTiming timing { get; set; }
	public string opponentname { get; set; }
	public string mmdata { get; set; }
	public string clientdata { get; set; }
	public ListActivityEndReason endreason { get; set; }
	public bool won { get; set; }
	public bool actionneeded { get; set; }
}
