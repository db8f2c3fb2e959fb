/// <summary>
/// Holds one queue entry: its id, its timing and an mmdata string.
/// </summary>
public class ListActivityQueue {
	public int queueid { get; set; }
	public ListActivityTiming timing { get; set; }
	public string mmdata { get; set; }
}
