/*
 * Json.NET model for the activity-list reply. Deserialization throws if result or acceptedterms is
 * missing, while absent profile fields stay zero, false or null.
 */
using Newtonsoft.Json;

public class ListActivityResult {
	[JsonProperty(Required = Required.Always)]
	public string result { get; set; }

	[JsonProperty(Required = Required.Always)]
	public bool acceptedterms { get; set; }

	public string avatar { get; set; }
	public int rankstars { get; set; }
	public int ranktotalstars { get; set; }
	public int arenatrophystars { get; set; }
	public int level { get; set; }
    public bool hasfreearena { get; set; }
}
