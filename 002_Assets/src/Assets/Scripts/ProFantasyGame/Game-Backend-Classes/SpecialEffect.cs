/*
 * Describes a typed player effect, such as a foil cosmetic, with a string value and a quantity. It
 * is stored as JSON through Json.NET, and the type is written as a string. No type metadata is
 * written.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

public class SpecialEffect : IComparable<SpecialEffect>
{
    [JsonIgnore]
    public SpecialEffectType _effectType;
    public string value;
    public int quantity;

    [JsonConstructor]
    public SpecialEffect(string t, string v, int q)
    {
        // Enum.Parse throws for a name that SpecialEffectType does not define. A null name becomes
        // None.
        _effectType = (SpecialEffectType) Enum.Parse(typeof(SpecialEffectType), t ?? "None");
        value = v;
        quantity = q;
    }
    
    public SpecialEffect(SpecialEffectType t, string v, int q)
    {
        _effectType = t;
        value = v;
        quantity = q;
    }

    /// <summary>
    /// Json.NET writes and reads the enum through this string because _effectType is ignored.
    /// </summary>
    public string effecttype
    {
        get { return _effectType.ToString(); }
        set { _effectType = (SpecialEffectType) Enum.Parse(typeof(SpecialEffectType), value ?? "None"); }
    }

    [JsonIgnore]
    public string cardName
    {
        get { 
            if (_effectType != SpecialEffectType.FoilCard) throw new Exception("SpecialEffect: cannot retrieve card name - not a foil effect");
            // For foil effects, the card name is the part of value before the first colon. For
            // example, "Scout:x" gives "Scout", and a value with no colon is used whole.
            return value.Split(':').First();
        }
    }

    public static string Serialize(SpecialEffect e)
    {
        return JsonConvert.SerializeObject(e, settings);
    }

    public static SpecialEffect Deserialize(string v)
    {
        var e = JsonConvert.DeserializeObject<SpecialEffect>(v, settings);
        // A JSON input of "null" deserializes to null, and that is reported as an error.
        if (e == null) throw new Exception("Unable to deserialize SpecialEffect:\n"+v);
        return e;
    }

    private static JsonSerializerSettings settings = new JsonSerializerSettings()
    {
        TypeNameHandling = TypeNameHandling.None,
    };

    public int CompareTo(SpecialEffect other) {
        return this.GetHashCode() - other.GetHashCode();
    }
}
