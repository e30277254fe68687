// Stand-in for the publisher SDK's module tracker: records the modules the game enters; shows
// no ad.
using System.Collections.Generic;

public class ModuleManager
{
    static ModuleManager s_instance;

    public static ModuleManager Instance => s_instance ?? (s_instance = new ModuleManager());

    /// <summary>Each module entered, with whether the game asked for an ad there.</summary>
    public List<(string id, bool showAd)> entered { get; } = new List<(string, bool)>();

    public void EnterModule(string moduleId, bool showAd = true)
    {
        entered.Add((moduleId, showAd));
    }

    internal static void Reset()
    {
        s_instance = null;
    }
}
