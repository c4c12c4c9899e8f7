using System.Globalization;

/// <summary>
/// Currency symbols for the ISO 4217 codes that the store reports, e.g. "USD" gives "$".
/// </summary>
public static class CurrencyCode
{
    /// <summary>
    /// The symbol of the first region that uses the code; an unknown code comes back unchanged.
    /// </summary>
    public static string GetSymbol(string isoCode)
    {
        foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
        {
            RegionInfo region = new RegionInfo(culture.Name);
            if (region.ISOCurrencySymbol == isoCode)
                return region.CurrencySymbol;
        }
        return isoCode;
    }
}
