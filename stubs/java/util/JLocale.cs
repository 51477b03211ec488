// Stands in for java.util.Locale: the machine's region.
using System.Globalization;

namespace java.util {
public class JLocale {
    public static JLocale GetDefault() {
        return new JLocale();
    }

    /// <summary>The two-letter code of the current region.</summary>
    public string GetCountry() {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
}
