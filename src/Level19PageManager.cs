/*
 * Level19's page follows the same pattern as the other level pages: it publishes itself in Awake,
 * sets up the view, background and UI in Init, and plays the story once loading ends. Its
 * completion check needs four steps and saves nothing.
 */
using UnityEngine;

public class Level19PageManager : GamePageManager
{
    public static Level19PageManager Instance;

    [Space]
    public Level19PageUIController uiController;
    public Level19PageViewController viewController;
    public Level19PageStoryController storyController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        // Runs after the view's Init and before the UI is set up.
        viewController.OnStartBgTexture();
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

    /// <summary>
    /// The main frame, display, keyboard and monitor are all done.
    /// </summary>
    public bool CheckLevelComplete()
    {
        // The display popup sets STEP_2 and the keyboard popup sets STEP_3; this check records no
        // progress.
        return STEP_1 && STEP_2 && STEP_3 && STEP_4;
    }
}
