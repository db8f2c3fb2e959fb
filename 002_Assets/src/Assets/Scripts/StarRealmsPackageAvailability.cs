using System;
using System.Collections.Generic;
using System.Linq;

// The packages this build offers: all of them.
public static class StarRealmsPackageAvailability
{
    public static readonly Dictionary<PackageNames, bool> IsAvailable =
        Enum.GetValues(typeof(PackageNames)).Cast<PackageNames>().ToDictionary(p => p, p => true);
}
