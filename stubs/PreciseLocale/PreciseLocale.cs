// Stand-in for the PreciseLocale plug-in (device locale): reads env var GAME_LOCALE (e.g. "es_ES"), else this machine's UI culture as the program started.
using System;
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>Language and region as "ll_RR" (e.g. "pt_BR"); "en_US" for the invariant culture.</summary>
    public static string GetLanguageID()
    {
        string id = Environment.GetEnvironmentVariable("GAME_LOCALE");
        if (string.IsNullOrEmpty(id)) id = CultureInfo.InstalledUICulture.Name;
        id = id.Replace('-', '_');
        return id.Length == 0 ? "en_US" : id;
    }
}
