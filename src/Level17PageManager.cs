/*
 * Level17's page publishes itself in Awake so its popups and controllers can reach it. After
 * preloading, the base class calls Init, which sets up the view and then the UI. Once the loading
 * screen is gone, the first story part plays. Unlock events are passed on to the UI controller.
 * CheckLevelComplete needs all six steps and saves the map progress.
 */
using UnityEngine;

public class Level17PageManager : GamePageManager
{
    public static Level17PageManager Instance;

    [Space]
    public Level17PageUIController uiController;
    public Level17PageViewController viewController;
    public Level17PageStoryController storyController;

    void Awake()
    {
        // Awake runs before any Start, so the instance is set before the page's own Start begins
        // preloading.
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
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

    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        // All six steps must be set; the violin popup, for example, sets STEP_5.
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5 && STEP_6)
        {
            // Only raises the unlocked map level to 5, never lowers it.
            if (UnlockManager.instance.GetUnlockMapLevel() < 5)
            {
                BasePageManager.sharedData["UnlockedMap"] = 5;
                UnlockManager.instance.SetMapLevel(5);
                UnlockManager.currentLv = 5;
                // For example, a saved level of 3 becomes 5 in sharedData, PlayerPrefs and
                // currentLv. A saved level of 5 or more is left alone, and the method still
                // returns true.
                UnlockManager.instance.SaveCurrentlv();
            }
            return true;
        }
        return false;
    }
}
