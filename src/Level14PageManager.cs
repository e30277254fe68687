/*
 * Coordinates a level scene through three controllers. Awake publishes the instance statically,
 * and Init initialises the story, UI and view controllers in that order. When loading is removed,
 * the story animation starts. OnStart and OnStartDesign switch the view and UI into the makeup and
 * necklace-design stages. CheckLevelComplete reveals the next button once all six STEP flags are
 * set.
 */
using DG.Tweening;
using UnityEngine;

public class Level14PageManager : GamePageManager
{
    public static Level14PageManager Instance;

    [Space]
    public Level14PageUIController uiController;
    public Level14PageViewController viewController;
    public Level14PageStoryController storyController;

	void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        storyController.Init();
        uiController.Init();
        viewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("salon2.0_core_spa");
        // The coroutine runs on storyController, so it stops if that controller's GameObject is
        // deactivated.
        storyController.StartCoroutine(storyController.ShowAnim());
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockContents();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    public void OnStart()
    {
        viewController.aaronMakeup.gameObject.SetActive(true);
        uiController.StartCoroutine(uiController.ShowUI());
    }

    public void OnStartDesign()
    {
        ModuleManager.Instance.EnterModule("salon2.0_noncore_necklacedesign");

        uiController.ShowThirdBar();
        viewController.necklaceDesign.gameObject.SetActive(true);

        // The first background is hidden and the second shown, so the design stage has its own
        // backdrop.
        viewController.bg.gameObject.SetActive(false);
        viewController.bg2.gameObject.SetActive(true);

        viewController.ShowMineral();
        AudioManager.Instance.PlaySoundEffect("Level14/design");
    }

    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        // If any of the six flags is false, the method returns false and changes nothing.
        if(STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5 && STEP_6)
        {
            uiController.btnNext.gameObject.SetActive(true);

            // The map level is only raised to 2, never lowered; it is also saved to sharedData,
            // currentLv and storage.
            if(UnlockManager.instance.GetUnlockMapLevel() < 2)
            {
                BasePageManager.sharedData["UnlockedMap"] = 2;
                UnlockManager.instance.SetMapLevel(2);
                UnlockManager.currentLv = 2;
                UnlockManager.instance.SaveCurrentlv();
            }

            return true;
        }

        return false;
    }
}
