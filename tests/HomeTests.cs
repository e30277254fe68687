/*
 * Drives the home page, its logo and eye widgets, and the clothes changer through a simulated
 * engine loop. Each test starts from Game.Reset, moves time on with Host.Run or Host.Step, and
 * then checks what the page built, played or opened. Home builds the page with only the pieces its
 * paths reach for, and LaunchTests reuses it when the launch page loads its next scene. Several
 * asserts bracket a delay on both sides, checking once just before a change and once just after
 * it.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Builds a HomePageManager wired as the scene would wire it: a background sprite to preload, a
    /// privacy address, a Button on btnPlay that calls OnClickPlay, and a particle child that the
    /// click can start.
    /// </summary>
    internal static HomePageManager Home()
    {
        return Host.Build<HomePageManager>(page =>
        {
            page.preLoadTextures = new[] { Game.Sprite("bg/homebg.jpg") };
            page.privacyUrl = "https://example.org/privacy";
            // Without this listener a click on btnPlay reaches no handler, and
            // PlayGoesToTheStoryThroughTheLoadingPage depends on it.
            Game.AddButton(page.btnPlay).onClick.AddListener(page.OnClickPlay);
            // The child gives the click test a Particle2DUGUI under btnPlay whose isPlaying it can
            // check.
            Game.Child<Particle2DUGUI>(page.btnPlay, "fx");
        });
    }

    [Fact]
    public void HomeComesUpWithItsMusicAndThePlayButtonOnlyClickableAtFullSize()
    {
        Game.Reset();
        HomePageManager home = Home();
        // The Button is refused clicks while the intro runs. The loop below checks that it becomes
        // enabled only once btnPlay is back at scale one.
        Button play = home.btnPlay.GetComponent<Button>();
        // After 0.3 s the preload is done, so bg has the loaded sprite, the cover module has been
        // entered and the music volume is 0.5.
        Host.Run(0.3f);

        Assert.Same(BasePageManager.loadedSprite["bg/homebg.jpg"], home.bg.sprite);
        Assert.True(Game.Entered("salon2.0_cover", true));
        Assert.Equal(0.5f, AudioManager.Instance.bgMusicVolume);
        // RunUntil steps the loop and evaluates the lambda on each frame. The inner assert fails
        // the test on any frame where the button is enabled while btnPlay is not yet at scale one.
        Assert.True(Host.RunUntil(() =>
        {
            Assert.True(!play.enabled || home.btnPlay.transform.localScale == Vector3.one);
            return play.enabled;
        }));
        Assert.True(Game.Playing("Girlfriends Guide to Breakup"));
        // The first track is playing once the button is usable, and 1.6 s later the second track
        // is playing.
        Host.Run(1.6f);
        Assert.True(Game.Playing("Exboyfriend's Revenge"));
    }

    /// <summary>
    /// At 768x1024 the store and rate buttons sit at y 160, and at 1080x1920 they sit at 180. The
    /// third argument of Assert.Equal compares to three decimal places.
    /// </summary>
    [Theory]
    [InlineData(768, 1024, 160f)]
    [InlineData(1080, 1920, 180f)]
    public void StoreAndRateButtonsSitLowerOnWideScreens(int width, int height, float y)
    {
        Game.Reset();
        Host.SetScreen(width, height);
        HomePageManager home = Home();
        Host.Run(0.5f);

        Assert.Equal(y, home.btnStore.anchoredPosition.y, 3);
        Assert.Equal(y, home.btnRateus.anchoredPosition.y, 3);
    }

    [Fact]
    public void PlayGoesToTheStoryThroughTheLoadingPage()
    {
        Game.Reset();
        HomePageManager home = Home();
        Host.Run(0.3f);
        // This first click comes before the intro has enabled the Button, so Host.Click reports
        // that it was not taken.
        Assert.False(Host.Click(home.btnPlay.gameObject));
        Host.RunUntil(() => home.btnPlay.GetComponent<Button>().enabled);

        Assert.True(Host.Click(home.btnPlay.gameObject));
        Assert.True(Game.Playing("button_common2"));
        Assert.True(home.btnPlay.GetComponentInChildren<Particle2DUGUI>().isPlaying);
        // The scene changes between 0.9 s and 1.1 s after the click. At 0.9 s the active scene
        // still has no name, and by 1.1 s it is LoadingPage, with StoryPage queued in
        // loadingScenes.
        Host.Run(0.9f);
        Assert.Equal("", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("LoadingPage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("StoryPage", UnlockManager.loadingScenes);
    }

    [Fact]
    public void RateUsAndPrivacyOpenWhatTheyName()
    {
        Game.Reset();
        HomePageManager home = Home();
        // Both handlers are called directly. The popup comes from the RateUsPopUp prefab that
        // Game.Reset registers, and the opened address is the privacyUrl set in Home.
        home.OnClickRateus();
        home.OnClickPrivacy();

        Assert.NotNull(Game.canvas.GetComponentInChildren<RateUsPopUp>());
        Assert.Equal(new[] { "https://example.org/privacy" }, Host.OpenedUrls);
    }

    [Fact]
    public void EscapeAsksOnceBeforeQuittingAndWaitsForLoading()
    {
        Game.Reset();
        Home();
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        // Two Escape presses one frame apart still leave a single ConfirmPopUpController under the
        // canvas.
        Assert.Single(Game.canvas.GetComponentsInChildren<ConfirmPopUpController>());

        ConfirmPopUpController.instance.OnClickNo();
        // In 2.5 s the dismissed dialog is destroyed, which clears instance, and no quit has been
        // requested.
        Host.Run(2.5f);
        Assert.True(ConfirmPopUpController.instance == null);
        Assert.False(Host.QuitRequested);

        Host.PressKey(KeyCode.Escape);
        Host.Step();
        ConfirmPopUpController.instance.OnClickYes();
        Assert.True(Host.QuitRequested);

        Host.Run(2.5f);
        // While a Loading3 instance is in the scene, Escape opens no dialog.
        Object.Instantiate(Resources.Load<GameObject>("Loading3"));
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.True(ConfirmPopUpController.instance == null);
    }

    [Fact]
    public void LogoSquashesOnceAndReturnsToItsScale()
    {
        Game.Reset();
        // Scale 0.8 is the rest scale that the squash has to return to.
        LogoController logo = Host.Build<LogoController>(l => l.transform.localScale = Vector3.one * 0.8f);
        Host.Step();

        Assert.True(Host.Click(logo.gameObject));
        Assert.True(Game.Playing("breakup"));
        Host.Run(0.2f);
        Assert.NotEqual(Vector3.one * 0.8f, logo.transform.localScale);
        // A click made during the squash is refused. About 0.6 s after the first click the logo is
        // back at 0.8 and takes clicks again.
        Assert.False(Host.Click(logo.gameObject));
        Host.Run(0.4f);
        Assert.Equal(new Vector3(0.8f, 0.8f, 1f), logo.transform.localScale);
        Assert.True(Host.Click(logo.gameObject));
    }

    [Fact]
    public void EyeFollowsTheHeldPointerInsideItsBoxAndEasesBack()
    {
        Game.Reset();
        Camera camera = Host.Build<Camera>(c => c.tag = "MainCamera");
        EyeFollowMouse eye = Host.Build<EyeFollowMouse>(e => e.transform.localPosition = new Vector3(0, 0, 1));
        Host.Step();

        // Holding the pointer at the far corner of a 1080x1920 screen drives the eye to 1 on both
        // x and y. Releasing it lets the eye ease back exactly to its start at (0, 0, 1).
        Host.SetPointer(new Vector2(1080, 1920), true);
        Host.Run(3f);
        Assert.Equal(1f, eye.transform.localPosition.x, 2);
        Assert.Equal(1f, eye.transform.localPosition.y, 2);
        Host.SetPointer(new Vector2(1080, 1920), false);
        Host.Run(2f);
        Assert.True(new Vector3(0, 0, 1) == eye.transform.localPosition);
    }

    /// <summary>
    /// These are the slot names the skeleton gets, in the order in which each expected string lists
    /// its textures.
    /// </summary>
    static readonly string[] Attachments = { "arm_l_1_black", "arm_r_1_black", "leg_l1", "leg_l_2_black", "shoes-l-1", "shoes-r-1", "yao-kuzi", "shangshen-heise" };

    /// <summary>
    /// Each case lists, slot by slot in Attachments order, the texture name that the slot's
    /// attachment renders with after one frame, or - where it has none. Style 3 leaves no slot with
    /// a named texture.
    /// </summary>
    [Theory]
    [InlineData(0, "-,-,-,-,shoeL2,shoeR2,-,-")]
    [InlineData(1, "armL1,armR1,legLU,legLD,shoeL1,shoeR1,dress1,body1")]
    [InlineData(2, "armL3,armR3,legLU,legLD,-,-,dress3,body3")]
    [InlineData(3, "-,-,-,-,-,-,-,-")]
    public void ClothesFollowTheSavedStyle(int style, string expected)
    {
        Game.Reset();
        PlayerPrefs.SetInt("StyleIndex", style);
        Skeleton skeleton = null;
        Host.Build<ChangeClothes>(c =>
        {
            // Every name becomes a slot. The name starting with shang gets a MeshAttachment and
            // all the others get RegionAttachments.
            skeleton = c.gameObject.AddComponent<SkeletonAnimation>().skeleton;
            foreach (string name in Attachments)
                skeleton.Slots.Add(new Slot(name) { Attachment = name.StartsWith("shang") ? new MeshAttachment(name) : new RegionAttachment(name) });
            // Every public field of ChangeClothes gets a 1x1 sprite whose texture carries the
            // field's name, so the names read back below show which field each slot took.
            foreach (var f in typeof(ChangeClothes).GetFields())
                f.SetValue(c, Sprite.Create(new Texture2D(1, 1) { name = f.Name }, new Rect(0, 0, 1, 1), Vector2.zero));
        });
        Host.Step();

        // A RendererObject that is null or not a Texture2D reads as -.
        string[] textures = System.Array.ConvertAll(Attachments, a => (skeleton.FindSlot(a).Attachment.RendererObject as Texture2D)?.name ?? "-");
        Assert.Equal(expected, string.Join(",", textures));
    }
}
