/// <summary>
/// Holds one challenge entry: its id, the challenger's and opponent's names, an mmdata string and a
/// status.
/// </summary>
public class ListActivityChallenge {
	public int challengeid { get; set; }
	public string challengername { get; set; }
	public string opponentname { get; set; }
	public string mmdata { get; set; }
	public ListActivityChallengeStatus status { get; set; }
}
