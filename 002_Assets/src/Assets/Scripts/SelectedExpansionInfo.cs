/*
 * Pairs an expansion name with a flag that serializes to JSON as its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class SelectedExpansionInfo
{
	public string expansion { get; set; }

	[JsonConverter(typeof(StringEnumConverter))]
	public SelectedExpansionFlagEnum flag { get; set; }
}
