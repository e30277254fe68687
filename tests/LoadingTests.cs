/*
 * Tests the two loading screens reached through LoadingPageManager: the chapter loader Loading2
 * when loadingScenes is "level", and the generic Loading3 otherwise, as for StoryPage and MapPage.
 * Each test resets the game, sets the static UnlockManager fields that pick the loader and its
 * target, builds the page and moves time on, then reads the loader's text, the active scene, the
 * listener volume and the fade alpha. The story tests add a skip button in setup and skip through
 * a helper that waits for the page change.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests : GameTest
{
    /// <summary>
    /// Name of the active scene, read after a load to see where a loader went.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    [Theory]
    [InlineData("level", 4, "Level17")]
    [InlineData("level", 6, "Level19")]
    [InlineData("level", 9, "Level14")]
    [InlineData("StoryPage", 4, "StoryPage")]
    public void LoadingPageOpensTheChapterLoaderOrTheGenericOne(string scenes, int level, string next)
    {
        // With "level" the chapter loader picks a scene from the level number, 4 giving Level17
        // and 6 giving Level19; with another value the generic loader uses that value as its
        // target, and only one loader exists.
        Game.Reset();
        UnlockManager.loadingScenes = scenes;
        UnlockManager.currentLv = level;
        Host.Build<LoadingPageManager>();
        Host.Run(0.2f);

        Assert.Equal(next, scenes == "level" ? Loading2.Instance.nextScene : Loading3.Instance.nextScene);
        Assert.True(scenes == "level" ? Loading3.Instance == null : Loading2.Instance == null);
    }

    [Fact]
    public void ChapterLoaderTypesTheRuleThenLoadsAndLeaves()
    {
        Game.Reset();
        // Audio is saved as 0, which the map tests show means muted, so after the volume is forced
        // to 1 at the end, 0.6 s later it is back at 0.
        PluginManager.Instance.isIap = true;
        PlayerPrefs.SetInt("audio", 0);
        UnlockManager.loadingScenes = "level";
        UnlockManager.currentLv = 4;
        Host.Build<LoadingPageManager>();
        Host.Run(1f);
        Loading2 loading = Loading2.Instance;

        Assert.Equal("Rule No.17:", loading.title.text);
        Assert.True(Game.Playing("LV.4") && Game.Playing("Type"));
        // At 3 s the rule is still being typed, 8 to 14 characters; by 5.2 s it is complete, the
        // typing sound has stopped and Level17 is active.
        Host.Run(2f);
        Assert.InRange(loading.text1.text.Length, 8, 14);
        Assert.Equal("", Scene);
        Host.Run(2.2f);
        Assert.Equal("Bad things never end.", loading.text1.text);
        Assert.False(Game.Playing("Type"));
        Assert.Equal("Level17", Scene);
        Assert.True(Host.RunUntil(() => loading == null, 2f));
        Assert.Equal(0f, loading.group.alpha);
        AudioListener.volume = 1f;
        Host.Run(0.6f);
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void EndingTellsTheTeaserThenTheMapComesUpAfterTheOverlay()
    {
        Game.Reset();
        // Builds the map page whenever a scene loads, so the map exists once the ending hands over
        // to MapPage.
        SceneManager.sceneLoaded += (scene, mode) => Game.Map();
        Loading2 loading = Object.Instantiate(Resources.Load<GameObject>("Loading2")).GetComponent<Loading2>();
        loading.isAutoLoad = true;
        loading.nextScene = "End";
        loading.StartCoroutine(loading.ShowLoading());
        // 18.5 s covers the whole ending: its last text, the switch to MapPage and the loader's
        // destruction.
        Host.Run(18.5f);

        Assert.Equal("Stay tuned for more!", loading.text4.text);
        Assert.StartsWith("It was Jack and Barbara!", loading.text0.text);
        Assert.Equal("MapPage", Scene);
        Assert.True(Host.RunUntil(() => ModuleManager.Instance.entered.Count > 0, 2f));
        Assert.True(loading == null);
    }

    [Fact]
    public void GenericLoaderFadesTheSoundOutAndBackIn()
    {
        Game.Reset();
        PluginManager.Instance.isIap = true;
        UnlockManager.loadingScenes = "MapPage";
        Host.Build<LoadingPageManager>();
        // At 0.6 s the volume and overlay alpha are both mid-fade; at 1 s MapPage is active with
        // volume 0, and once the overlay is gone the volume fades back to 1.
        Host.Run(0.6f);
        Loading3 loading = Loading3.Instance;

        Assert.InRange(AudioListener.volume, 0.01f, 0.99f);
        Assert.InRange(loading.group.alpha, 0.01f, 0.99f);
        Host.Run(0.4f);
        Assert.Equal("MapPage", Scene);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Host.RunUntil(() => loading == null, 2f));
        Assert.Equal(0f, loading.group.alpha);
        Host.Run(0.6f);
        Assert.Equal(1f, AudioListener.volume);
    }

    /// <summary>
    /// Builds the story page with three page sprites and a hidden skip button wired to OnClickSkip.
    /// </summary>
    static StoryPageManager Story()
    {
        return Host.Build<StoryPageManager>(page =>
        {
            page.preLoadTextures = new[] { Game.Sprite("Story/page1.png"), Game.Sprite("Story/page2.png"), Game.Sprite("Story/page3.png") };
            page.btnSkip.gameObject.SetActive(false);
            Game.AddButton(page.btnSkip).onClick.AddListener(page.OnClickSkip);
        });
    }

    /// <summary>
    /// Skips once and waits 0.8 s for the next page to show.
    /// </summary>
    static void Skip(StoryPageManager story)
    {
        story.OnClickSkip();
        Host.Run(0.8f);
    }

    [Fact]
    public void StoryPagesFollowEachOtherOnSkipThenTheMap()
    {
        Game.Reset();
        StoryPageManager story = Story();
        Host.Run(0.5f);

        Assert.Same(BasePageManager.loadedSprite["Story/page1.png"], story.page.sprite);
        Assert.Equal("Story/text1.png", story.txtTop.texture.name);
        Assert.True(Game.Playing("story1"));
        Assert.True(Game.Entered("salon2.0_noncore_story", false));
        // The skip button is still hidden at 3.3 s and shown by 3.8 s.
        Host.Run(2.8f);
        Assert.False(story.btnSkip.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.True(story.btnSkip.gameObject.activeSelf);

        // Each skip stops the earlier page's sounds; page 3 changes its top text from text6 to
        // text7 by itself within 10 s.
        Skip(story);
        Assert.Same(BasePageManager.loadedSprite["Story/page2.png"], story.page.sprite);
        Assert.Equal("Story/text4.png", story.txtTop.texture.name);
        Assert.False(Game.Playing("story1") || Game.Playing("story2"));
        Assert.True(Game.Playing("story4"));

        Skip(story);
        Assert.Same(BasePageManager.loadedSprite["Story/page3.png"], story.page.sprite);
        Assert.Equal("Story/text6.png", story.txtTop.texture.name);
        Host.Run(10f);
        Assert.Equal("Story/text7.png", story.txtTop.texture.name);
        Assert.True(Game.Playing("story7") && Game.Playing("story8"));

        // With returnMap set, the last skip stops all audio, clears the flag and goes to
        // LoadingPage with MapPage as its target.
        UnlockManager.returnMap = true;
        Skip(story);
        Assert.DoesNotContain(AudioManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying);
        Assert.False(UnlockManager.returnMap);
        Assert.Equal("MapPage", UnlockManager.loadingScenes);
        Assert.Equal("LoadingPage", Scene);
    }

    [Fact]
    public void SkipTappedTwiceMovesOnePage()
    {
        Game.Reset();
        StoryPageManager story = Story();
        Host.Run(4.5f);
        // A second click one frame after the first is refused, the button shrinks to zero by 0.65
        // s and only one page change happens; 4 s after page 2 shows, DOKill finds exactly one
        // tween still on the button.
        Assert.True(Host.Click(story.btnSkip.gameObject));
        Host.Step();
        Assert.False(Host.Click(story.btnSkip.gameObject));
        Host.Run(0.65f);
        Assert.True(story.btnSkip.transform.localScale == Vector3.zero);
        Host.Run(1.35f);

        Assert.Same(BasePageManager.loadedSprite["Story/page2.png"], story.page.sprite);
        Host.Run(4f);
        Assert.Equal(1, story.btnSkip.transform.DOKill());
    }
}
