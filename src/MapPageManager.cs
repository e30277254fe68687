/*
 * Map screen page: Init sets up the map UI, and once the loading overlay is gone it enters the map
 * module, starts the UI animation and may show the rate prompt.
 */
using UnityEngine;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance;

    [Space]
    public MapUIController uiController;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
       // The second argument is true only when ads are not removed and returnMap is already set,
       // which the next line ensures for every later entry.
       ModuleManager.Instance.EnterModule("salon2.0_map", !PluginManager.Instance.IsAdRemovedByIAP && UnlockManager.returnMap);
        UnlockManager.returnMap = true;

        AudioManager.Instance.bgMusicVolume = 0.5f;
        uiController.StartCoroutine(uiController.ShowUI());

        // Shown when the counter is a nonzero multiple of 3 and no rating is recorded; the counter
        // then increments, e.g. 3 shows it and becomes 4.
        if (UnlockManager.rateUsNum != 0 && UnlockManager.rateUsNum % 3 == 0 && !UnlockManager.instance.GetRateused())
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }

        UnlockManager.rateUsNum++;
    }
}
