using System;
using System.Collections.Generic;
using System.Linq;

// The expansions this build offers: those whose cards it holds.
public static class StarRealmsExpansionAvailability
{
    public static Dictionary<StarRealmsExpansion, bool> IsAvailable
    {
        get
        {
            return Enum.GetValues(typeof(StarRealmsExpansion)).Cast<StarRealmsExpansion>()
                .ToDictionary(e => e, e => CardDefs.Instance.GetExpansionDictionary(e).Count > 0);
        }
    }
}
