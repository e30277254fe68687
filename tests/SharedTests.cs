/*
 * Exercises the shared popups, views, block layers, offers and controls against a simulated clock,
 * and checks their timing and side effects. Each test begins with Game.Reset, builds or registers
 * prefabs through Host, and moves time forward with Host.Run or Host.Step. It then inspects
 * components, PlayerPrefs, the active scene or the plugin SDK. Checks such as popup == null rely
 * on Unity's overloaded equality, so a destroyed component compares equal to null even while the
 * C# reference is still held.
 */
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in this class share global game state, which is why each one resets it first.
/// </summary>
public class SharedTests : GameTest
{
    /// <summary>A popup that counts the unlock events reaching it.</summary>
    class ProbePopUp : BasePopUp
    {
        /// <summary>
        /// Read after an unlock broadcast to show that the open popup is subscribed to it.
        /// </summary>
        public int unlocks;

        protected override void OnUnlockContents()
        {
            unlocks++;
        }
    }

    /// <summary>
    /// Used to check which scene a button leaves to, such as LoadingPage.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>A sprite sheet whose Resources folder holds no sprites.</summary>
    static BasePageManager.Asset EmptySheet => new BasePageManager.Asset { folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprites, path = "none" };

    /// <summary>
    /// Each row runs one full open-and-close cycle with an animation type, opened either from a
    /// center transform or from nowhere.
    /// </summary>
    [Theory]
    [InlineData(BasePopUp.AnimType.Scale, false)]
    [InlineData(BasePopUp.AnimType.Scale, true)]
    [InlineData(BasePopUp.AnimType.TopToCenter, false)]
    public void PopupFadesInLoadsAnimatesThenTakesClicksAndCloses(BasePopUp.AnimType anim, bool fromCenter)
    {
        Game.Reset();
        Host.RegisterPrefab("Probe", () => Host.Build<ProbePopUp>(p =>
        {
            p.animType = anim;
            // One real sprite, one missing path and one empty sheet, so preloading has to finish
            // even though two entries load nothing; only the real one is later expected in
            // loadedSprite.
            p.preLoadTextures = new[] { Game.Sprite("bg/popbg1.png"), Game.Sprite("bg/missing.png"), EmptySheet };
            p.animDisables = new Graphic[] { Game.Child<Image>(p.container, "button") };
            // The offset start lets the final position check tell Scale, which ends at y 100, from
            // TopToCenter, which ends at 0.
            p.container.localPosition = new Vector3(0, 100, 0);
        }).gameObject);
        Transform center = Game.Child<RectTransform>(Game.canvas, "center");
        // With the origin at (300,300), a popup opened from it is expected mid-animation at an x
        // strictly between 1 and 299.
        center.localPosition = new Vector3(300, 300, 0);
        ProbePopUp popup = BasePopUp.Show<ProbePopUp>("Probe", fromCenter ? center : null);
        int closed = 0;
        popup.onCloseEvent.AddListener(() => closed++);
        // At 0.45s the mask fade is half done, giving alpha 0.5, and the listed button has
        // raycasting turned off.
        Host.Run(0.45f);

        Assert.Equal(0.5f, popup.mask.color.a, 3);
        Assert.False(popup.animDisables[0].raycastTarget);
        // By 1.05s the sprite is loaded and the open sound plays, but input stays blocked while
        // the animation runs.
        Host.Run(0.6f);
        Assert.True(popup.loadedSprite.ContainsKey("bg/popbg1.png"));
        Assert.True(Game.Playing("pop_up_open"));
        if (fromCenter)
            Assert.InRange(popup.container.position.x, 1f, 299f);
        Assert.False(popup.animDisables[0].raycastTarget);
        // By 1.85s the animation has ended, and raycasting on the disabled graphics is back on.
        Host.Run(0.8f);
        Assert.True(popup.animDisables[0].raycastTarget);
        Assert.True(new Vector3(0, anim == BasePopUp.AnimType.Scale ? 100 : 0, 0) == popup.container.localPosition);
        Assert.True(popup.container.localScale == Vector3.one);

        Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
        Assert.Equal(1, popup.unlocks);
        // Closing adds one block layer on the next frame, which keeps input blocked through the
        // close animation.
        popup.Close();
        Host.Step();
        Assert.Equal(1, Game.Blocks);
        Host.Run(0.6f);
        Assert.True(Game.Playing("pop_up_close"));
        // After the close animation, the block count is back to 0, onCloseEvent has fired once and
        // the popup object is destroyed.
        Host.Run(1f);
        Assert.Equal(0, Game.Blocks);
        Assert.Equal(1, closed);
        Assert.True(popup == null);
        // A broadcast after destruction must not reach the dead popup or throw.
        Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
    }

    /// <summary>
    /// A view with nothing to preload raises OnPreloaded synchronously inside StartPreLoad; a view
    /// whose only entry is an empty sheet finishes within 0.2s.
    /// </summary>
    [Fact]
    public void ViewWithNothingToLoadIsPreloadedAtOnceAndWithAnEmptySheetSoon()
    {
        Game.Reset();
        BaseView view = Host.Build<BaseView>();
        int preloaded = 0;
        view.OnPreloaded += () => preloaded++;
        view.StartPreLoad();
        Assert.Equal(1, preloaded);
        Assert.True(view.isPreloaded);

        BaseView sheet = Host.Build<BaseView>(v => v.preLoadTextures = new[] { EmptySheet });
        sheet.StartPreLoad();
        Host.Run(0.2f);
        Assert.True(sheet.isPreloaded);
    }

    [Fact]
    public void BlockLayersComeOffNewestFirst()
    {
        Game.Reset();
        // Removing when no layer exists must be harmless.
        BlockLayer.Remove();
        BlockLayer.Show();
        BlockLayer.Show();
        BlockLayer[] layers = Host.Find<BlockLayer>();
        Assert.Equal(2, layers.Length);
        // The delayed removal leaves both objects in place at 0.5s, while Game.Blocks already
        // reports 1.
        BlockLayer.Remove(1f);
        Host.Run(0.5f);
        Assert.Equal(1, Game.Blocks);
        Assert.Equal(2, Host.Find<BlockLayer>().Length);
        Host.Run(0.6f);
        // After 1.1s the layer at index 1 is gone and the one at index 0 remains.
        Assert.True(layers[1] == null && layers[0] != null);
        BlockLayer.Remove();
        Host.Step();
        Assert.Empty(Host.Find<BlockLayer>());

        // A layer shown before a scene load leaves no block behind once the new scene is loaded.
        BlockLayer.Show();
        SceneManager.LoadScene("MapPage");
        Host.Step();
        Assert.Equal(0, Game.Blocks);
    }

    [Fact]
    public void RatingSavesOpensTheStoreClosesAndStopsTheMapPrompt()
    {
        Game.Reset();
        RateUsPopUp rate = BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        // Zeroing the second panel makes the switch between panels observable.
        rate.contain2.localScale = Vector3.zero;
        Host.Run(2f);
        // At 0.5s the first panel is partly shrunk and the second is still hidden; by 2s they have
        // traded places.
        rate.OnPopUpSecond();
        Host.Run(0.5f);
        Assert.True(rate.contain1.localScale.x < 1 && rate.contain2.localScale == Vector3.zero);
        Host.Run(1.5f);
        Assert.True(rate.contain1.localScale == Vector3.zero && rate.contain2.localScale == Vector3.one);

        // Two clicks 0.2s apart still send only one store request and save the rated flag.
        rate.OnClickRateUs();
        Host.Run(0.2f);
        rate.OnClickRateUs();
        Assert.True(UnlockManager.instance.GetRateused());
        Assert.Equal(1, PluginManager.Instance.internalSDk.rateUsCount);
        Host.Run(3f);
        Assert.True(rate == null);
        Assert.Equal(0, Game.Blocks);
        // With the flag saved, returning to the map shows no rating prompt, even with rateUsNum at
        // 3.
        UnlockManager.rateUsNum = 3;
        Game.Map();
        Host.Run(0.5f);
        Assert.Null(Game.canvas.GetComponentInChildren<RateUsPopUp>());
    }

    [Fact]
    public void GiftBoxOpensSavesItsRewardAndGoesToTheMap()
    {
        Game.Reset();
        Host.RegisterPrefab("Present", () => Host.Build<PresentPopupController>(p =>
        {
            // Background, chooser and two sprites for each of the three boxes; the chosen box2 is
            // later expected to show the box2_1 sprite.
            p.preLoadTextures = new[] { "bg", "choose", "box1_2", "box2_2", "box3_2", "box1_1", "box2_1", "box3_1" }.Select(n => Game.Sprite("comm/box/" + n + ".png")).ToArray();
            // The Animator starts disabled, so the check after 2s shows that the popup enables it.
            p.gameObject.AddComponent<Animator>().enabled = false;
            foreach (Image box in new[] { p.box1, p.box2, p.box3 })
                Game.AddButton(box).interactable = false;
            // A single reward entry; choosing any box is expected to save PlayerPrefs "ring" as 1.
            p.datas = new[] { new PresentPopupController.Data { id = "ring", img = "ring" } };
        }).gameObject);
        PresentPopupController gift = BasePopUp.Show<PresentPopupController>("Present");
        int completed = 0;
        gift.OnComplete = () => completed++;
        Host.Run(2f);
        Assert.True(gift.GetComponent<Animator>().enabled);
        gift.OnAnimComplete();

        gift.OnClickBox(gift.box2);
        // Once a box is chosen, all three box buttons are expected to be non-interactable.
        Assert.All(new[] { gift.box1, gift.box2, gift.box3 }, b => Assert.False(b.GetComponent<Button>().interactable));
        Assert.Same(gift.loadedSprite["comm/box/box2_1.png"], gift.box2.sprite);
        Assert.Equal(1, PlayerPrefs.GetInt("ring", 0));
        // After 3.5s the unchosen boxes have faded to alpha 0 and the particles play; 3s later
        // OnComplete has fired once and the game moves through LoadingPage toward MapPage.
        Host.Run(3.5f);
        Assert.Equal(0f, gift.box1.color.a, 3);
        Assert.True(gift.paticle.isPlaying);
        Host.Run(3f);
        Assert.Equal(1, completed);
        Assert.Equal("LoadingPage", Scene);
        Assert.Equal("MapPage", UnlockManager.loadingScenes);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void StoryBoardNarratesThenClosesByItselfOrByHand(bool byHand)
    {
        Game.Reset();
        Host.RegisterPrefab("StoryBoardPopup", () => Host.Build<StoryBoardPopup>().gameObject);
        // The missing background path leaves bg.texture null, while the text image is taken from
        // loadedTexture2D and txtInfo is sized to (4,4).
        StoryBoardPopup board = StoryBoardPopup.ShowStoryBoard("bg/missing.png", "Story/text1.png", "Story/story1", 3f);
        Host.Run(2.5f);

        Assert.Null(board.bg.texture);
        Assert.Same(board.loadedTexture2D["Story/text1.png"], board.txtInfo.texture);
        Assert.Equal(new Vector2(4, 4), board.txtInfo.rectTransform.sizeDelta);
        Assert.True(Game.Playing("story1"));
        if (byHand)
            board.Close();
        // A manual close stops the narration within 0.1s; without it the narration stops on its
        // own by 5.6s in total.
        Host.Run(byHand ? 0.1f : 3.1f);
        Assert.False(Game.Playing("story1"));
        Host.Run(2f);
        Assert.True(board == null);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, true, "Saved succesfully.")]
    [InlineData(RuntimePlatform.IPhonePlayer, false, "Fail to save. This app does not have the access to your photos or videos.")]
    public void PhotoButtonTakesAShotThatDownloadSaves(RuntimePlatform platform, bool allowed, string alert)
    {
        Game.Reset();
        Host.SetPlatform(platform);
        // The screen width of 108 is what the captured texture's width is checked against.
        Host.SetScreen(108, 192);
        Host.RegisterPrefab("ScreenShotPopUP", () => Host.Build<ScreenShotPopUP>().gameObject);
        // Left_Anchor is hidden on the capture frame and shown again within 1s.
        GameObject anchor = Game.Child<RectTransform>(Game.canvas, "Left_Anchor").gameObject;
        Level14PageManager page = Level14Tests.Level14();
        // The permission flag decides the outcome: the Android row expects a saved file and a
        // success alert, and the iPhone row expects no file and an access alert.
        PluginManager.Instance.permissionGranted = allowed;
        string file = Path.Combine(Application.persistentDataPath, "Photos", "Girl Friends To Breakup.png");
        // Deletes a file left by an earlier run, so File.Exists reflects this run only.
        if (File.Exists(file))
            File.Delete(file);

        page.OnClickPhoto();
        ScreenShotPopUP shot = Game.canvas.GetComponentInChildren<ScreenShotPopUP>();
        Host.Step();
        Assert.False(anchor.activeSelf);
        Host.Run(1f);
        Assert.True(anchor.activeSelf);
        Assert.Equal(108, shot.pic.texture.width);
        shot.OnClickDownload();
        Assert.Equal(allowed, File.Exists(file));
        Assert.Equal(new[] { alert }, PluginManager.Instance.internalSDk.alerts);

        shot.OnClickClose();
        Host.Run(1f);
        Assert.True(shot == null);
    }

    /// <summary>
    /// Registers the lock overlay with a clickable lockBtn and opens Level19 from the map. Returns
    /// the overlay found after 1.5s, or null when none is shown.
    /// </summary>
    static ScenLockedController LockedLevel()
    {
        Host.RegisterPrefab("ScenLocked", () => Host.Build<ScenLockedController>(l => Game.AddButton(l.lockBtn)).gameObject);
        Game.Map("Level19");
        Host.Run(1.5f);
        return Game.canvas.GetComponentInChildren<ScenLockedController>();
    }

    [Fact]
    public void LockedSceneOffersItsUnlockAndAWatchedVideoOpensIt()
    {
        Game.Reset();
        ScenLockedController locked = LockedLevel();
        // The locked scene shows a 0.7-alpha mask and opens a Full_Level offer with it.
        Assert.Equal(0.7f, locked.mask.color.a, 3);
        Assert.True(locked.lockBtn.GetComponent<Button>().enabled);
        IapPopUp offer = Game.canvas.GetComponentInChildren<IapPopUp>();
        Assert.Equal(IapPopUp.IapShopType.Full_Level, offer.shopType);

        // Clicking the lock opens a second offer on top of the first.
        locked.OnClickLock();
        Assert.Equal(2, Game.canvas.GetComponentsInChildren<IapPopUp>().Length);
        // Watching the video on the first offer closes both the lock and that offer within 3s and
        // records Level19 as unlocked, so reopening it shows no lock.
        offer.OnClickVideo();
        Host.Run(3f);
        Assert.True(locked == null && offer == null);
        Assert.True(UnlockManager.instance.IsMapSceneUnlocked("Level19"));
        Game.Map("Level19");
        Host.Run(1f);
        Assert.Null(Game.canvas.GetComponentInChildren<ScenLockedController>());
    }

    [Fact]
    public void LockedSceneGoesOnlyOnceAllLevelsArePaid()
    {
        Game.Reset();
        ScenLockedController locked = LockedLevel();
        IapPopUp offer = Game.canvas.GetComponentInChildren<IapPopUp>();
        // Buying without the all_level entitlement leaves the lock in place; once it is marked
        // paid, the same click closes the lock, and later visits show none.
        offer.OnClickBuy();
        Host.Run(2f);
        Assert.False(locked == null);

        PluginManager.Instance.MarkPaid(UnlockManager.all_level);
        offer.OnClickBuy();
        Host.Run(2f);
        Assert.True(locked == null);
        locked = LockedLevel();
        Assert.Null(locked);
    }

    [Fact]
    public void LockedSceneMapButtonLeavesThroughTheLoadingPage()
    {
        Game.Reset();
        // Leaving through the lock's map button goes to LoadingPage with MapPage queued.
        LockedLevel().OnClickMap();
        Host.Step();
        Assert.Equal("LoadingPage", Scene);
        Assert.Equal("MapPage", UnlockManager.loadingScenes);
    }

    [Fact]
    public void LockedToolOpensTheOfferAndUnlocksOnlyWhenContentIsPaid()
    {
        Game.Reset();
        Level14PageManager page = Level14Tests.Level14();
        // One frame lets the page build its tool bar before the tool is looked up.
        Host.Step();
        ToolIconButton tool = page.uiController.fourthBar.GetComponentInChildren<ToolIconButton>();
        Assert.True(Host.Click(tool.gameObject));
        IapPopUp offer = Game.canvas.GetComponentInChildren<IapPopUp>();
        Assert.Equal(IapPopUp.IapShopType.Full_Decora, offer.shopType);

        offer.OnClickBuy();
        Host.Run(0.5f);
        // The lock icon stays until all_content is paid; after that, clicking the tool opens no
        // offer, and a freshly built page shows no lock either.
        Assert.NotNull(tool.transform.Find("lockImg"));
        PluginManager.Instance.MarkPaid(UnlockManager.all_content);
        offer.OnClickBuy();
        Host.Run(0.5f);
        Assert.Null(tool.transform.Find("lockImg"));
        Host.Run(2f);
        Host.Click(tool.gameObject);
        Assert.Null(Game.canvas.GetComponentInChildren<IapPopUp>());

        Level14PageManager again = Level14Tests.Level14();
        Host.Step();
        Assert.Null(again.uiController.fourthBar.Find("tool/lockImg"));
    }

    [Fact]
    public void LockedToolsVideoUnlocksThatTool()
    {
        Game.Reset();
        Level14PageManager page = Level14Tests.Level14();
        Host.Step();
        ToolIconButton tool = page.uiController.fourthBar.GetComponentInChildren<ToolIconButton>();
        Host.Click(tool.gameObject);
        Game.canvas.GetComponentInChildren<IapPopUp>().OnClickVideo();
        // At 0.25s the "unlocked" child is partway through its scale animation; by 2.25s every
        // child of the tool is removed and the offer is closed.
        Host.Run(0.25f);

        Assert.InRange(tool.transform.Find("unlocked").localScale.x, 0.01f, 0.99f);
        Host.Run(2f);
        Assert.Equal(0, tool.transform.childCount);
        Assert.Null(Game.canvas.GetComponentInChildren<IapPopUp>());
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AdsStayOnUnlessNoAdsIsPaid(bool paid, bool ads)
    {
        Game.Reset();
        // Only the paid row marks no_ads, and that row expects the cover ad placement not to be
        // entered.
        if (paid)
            PluginManager.Instance.MarkPaid(UnlockManager.no_ads);
        Host.Build<HomePageManager>(page =>
        {
            page.preLoadTextures = new[] { Game.Sprite("bg/homebg.jpg") };
            Game.AddButton(page.btnPlay);
        });
        Host.Run(0.5f);
        Assert.True(Game.Entered("salon2.0_cover", ads));
    }

    [Fact]
    public void LevelMapButtonGoesToTheMapThroughTheLoadingPage()
    {
        Game.Reset();
        Level14Tests.Level14().OnClickMap();
        Host.Step();
        Assert.Equal("LoadingPage", Scene);
        Assert.Equal("MapPage", UnlockManager.loadingScenes);
    }

    [Fact]
    public void ProgressBarClampsAndSizesItsFill()
    {
        Game.Reset();
        ProgressBar bar = Host.Build<ProgressBar>(b => b.lights.anchoredPosition = new Vector2(270, 0));
        // Progress inputs of -1, 0.5 and 2 clamp to 0, 0.5 and 1, which puts the bar at x 0, 167.5
        // and 335. The fill widths are 30, 183.5 and 367, so zero progress still leaves a width of
        // 30.
        float[] progress = { -1f, 0.5f, 2f };
        float[] fill = { 30f, 183.5f, 367f };
        for (int i = 0; i < 3; i++)
        {
            bar.progress = progress[i];
            Host.Run(0.2f);
            Assert.Equal(Mathf.Clamp01(progress[i]), bar.progress);
            Assert.Equal(335f * bar.progress, bar.bar.anchoredPosition.x, 2);
            Assert.Equal(fill[i], bar.probar.sizeDelta.x, 2);
            // At 0.2s after each change the lights are at -270; 0.95s later they have returned to
            // 270.
            Assert.Equal(-270f, bar.lights.anchoredPosition.x, 2);
        }
        Host.Run(0.95f);
        Assert.Equal(270f, bar.lights.anchoredPosition.x, 2);
    }

    [Theory]
    [InlineData(ScrollButtonController.Direction.LeftBtn, 0.5f, 0.4f)]
    [InlineData(ScrollButtonController.Direction.RightBtn, 0.5f, 0.6f)]
    [InlineData(ScrollButtonController.Direction.TopBtn, 0.5f, 0.4f)]
    [InlineData(ScrollButtonController.Direction.DownBtn, 0.5f, 0.6f)]
    [InlineData(ScrollButtonController.Direction.LeftBtn, 0f, 0f)]
    [InlineData(ScrollButtonController.Direction.DownBtn, 1f, 1f)]
    public void ScrollButtonStepsATenthTowardItsSide(ScrollButtonController.Direction direction, float from, float to)
    {
        Game.Reset();
        ScrollButtonController scroll = Host.Build<ScrollButtonController>(s =>
        {
            s.direction = direction;
            Game.AddButton(s);
            s.scrollRect.horizontalNormalizedPosition = s.scrollRect.verticalNormalizedPosition = from;
        });
        Host.Step();
        Host.Click(scroll.gameObject);
        Host.Run(0.5f);
        // Relies on the enum order, where LeftBtn and RightBtn come before TopBtn and DownBtn.
        bool horizontal = direction <= ScrollButtonController.Direction.RightBtn;
        // One click moves a tenth toward the button's side, so 0.5 becomes 0.4 or 0.6, and the
        // ends stay clamped at 0 and 1.
        Assert.Equal(to, horizontal ? scroll.scrollRect.horizontalNormalizedPosition : scroll.scrollRect.verticalNormalizedPosition, 3);

        // With the ScrollRect disabled, a second click must leave the position unchanged.
        scroll.scrollRect.enabled = false;
        Host.Click(scroll.gameObject);
        Host.Run(0.5f);
        Assert.Equal(to, horizontal ? scroll.scrollRect.horizontalNormalizedPosition : scroll.scrollRect.verticalNormalizedPosition, 3);
    }
}
