/*
 * Drives level 19 through its page manager in a simulated host, calling the controllers' handler
 * methods directly and moving time on with Host.Run. Level19 registers a builder for each popup
 * prefab name, then builds the page with test sprites and music clips and with every hint arrow
 * hidden, so Tip can later tell whether the level switched a hint on. Each test resets the game
 * and walks one stretch of the level: start-up, the main frame repair, the wire popup, display and
 * keyboard, the monitor, and the closing phone call. Later stretches set the STEP flags or the
 * private step field directly rather than replaying earlier ones.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class Level19Tests : GameTest
{
    /// <summary>
    /// Builds a fresh level page; the prefab builders are registered before Host.Build, so popups
    /// opened later in a test are made with the setup methods below.
    /// </summary>
    static Level19PageManager Level19()
    {
        Host.RegisterPrefab("Mainframe", () => Host.Build<MainFrameController>(MainFrame).gameObject);
        Host.RegisterPrefab("WirePopup", () => Host.Build<WirePopupController>(Wire).gameObject);
        Host.RegisterPrefab("display", () => Host.Build<DisplayController>().gameObject);
        Host.RegisterPrefab("Keyboard", () => Host.Build<KeyboardController>().gameObject);
        Host.RegisterPrefab("Monitor", () => Host.Build<MonitorController>(Monitor).gameObject);
        // Hides the three room-button arrows, the middle anchor and the Next button, so later
        // assertions that they are shown pass only if the level turns them on.
        return Host.Build<Level19PageManager>(page =>
        {
            page.preLoadTextures = new[] { Game.Sprite("bg/musicroombg.png"), Game.Sprite("computer/bg.png") };
            page.bgMusic = Resources.Load<AudioClip>("Map/LV.6");
            Level19PageUIController ui = page.uiController;
            ui.bgm = Resources.Load<AudioClip>("Map/LV.5");
            foreach (Button b in new[] { ui.btnDisplay, ui.btnMainFrame, ui.btnKeyboard })
                Arrow(b);
            ui.Middle_Anchor.gameObject.SetActive(false);
            ui.btnNext.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Finds the child named Arrow and hides it; this hidden state is the baseline that Tip reads
    /// back.
    /// </summary>
    static Transform Arrow(Component c)
    {
        RectTransform arrow = Game.Child<RectTransform>(c, "Arrow");
        arrow.gameObject.SetActive(false);
        return arrow;
    }

    static BoxCollider2D Collider(Component parent, string name)
    {
        return Game.Child<BoxCollider2D>(parent, name);
    }

    /// <summary>
    /// Four screws each get an image and a hidden arrow, the screwdriver Tool1 stays shown, and the
    /// disc Tool2, the second cover collider, the DVD button and Complete start hidden until the
    /// repair reveals them.
    /// </summary>
    static void MainFrame(MainFrameController m)
    {
        m.preLoadTextures = new[] { Game.Sprite("instrument/bg.png"), Game.Sprite("computer/frame.png") };
        for (int i = 1; i <= 4; i++)
        {
            BoxCollider2D screw = Collider(m.container, "screw" + i);
            Game.Child<Image>(screw, "Image");
            Arrow(screw);
        }
        Game.Tool(Game.Child<RectTransform>(m.container, "Tool1"));
        Game.Tool(Game.Child<RectTransform>(m.container, "Tool2")).gameObject.SetActive(false);
        Game.Child<RectTransform>(m.dvd2, "Image");
        Collider(m.coverCollider2, "collider");
        m.coverCollider2.gameObject.SetActive(false);
        // ToolCover is the drag tool made from the child named cover; the tests follow the cover's
        // state through its scale and parent.
        m.ToolCover = Game.Tool(Game.Child<RectTransform>(m, "cover"));
        m.btnDvd.gameObject.SetActive(false);
        m.btnComplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// Six spark particle systems, spark0 to spark5, and for each wire n from 1 to 3 two hidden
    /// ends n_1 and n_2 plus their lines; for n = 2 these are 2_1, 2_2, line2_1 and line2_2.
    /// </summary>
    static void Wire(WirePopupController w)
    {
        w.preLoadTextures = new[] { Game.Sprite("bg/popbg1.png") };
        w.spark = Enumerable.Range(0, 6).Select(i => Game.Child<ParticleSystem>(w, "spark" + i)).ToArray();
        for (int n = 1; n <= 3; n++)
        {
            foreach (string part in new[] { n + "_1", n + "_2" })
            {
                Game.Child<RectTransform>(w.lines, part).gameObject.SetActive(false);
                Game.Child<RectTransform>(w.lines, "line" + part);
            }
        }
        w.btnComplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the arrows of all six monitor buttons, plus the Return button and the display, until
    /// the video flow shows them.
    /// </summary>
    static void Monitor(MonitorController m)
    {
        m.preLoadTextures = new[] { "monitorbg", "blackscreen", "snowscreen1", "snowscreen2" }.Select(n => Game.Sprite("computer/" + n + ".png")).ToArray();
        foreach (Button b in new[] { m.btnClose, m.btnReturn, m.btnFastForward, m.btnPlay, m.btnLockerRoom, m.btnMusicRoom })
            Arrow(b);
        m.btnReturn.gameObject.SetActive(false);
        m.display.gameObject.SetActive(false);
    }

    /// <summary>
    /// True when the Arrow child is active, which after the setup above means the level has
    /// switched that hint on.
    /// </summary>
    static bool Tip(Component c) => c.transform.Find("Arrow").gameObject.activeSelf;

    /// <summary>
    /// Finds the first active T under the game canvas, so it only finds a popup while one is open.
    /// </summary>
    static T Popup<T>() where T : Component => Game.canvas.GetComponentInChildren<T>();

    /// <summary>
    /// Imitates a drag tool resting on a target: the collider is set before the handler is given
    /// the tool, then time runs so the handler's animations finish.
    /// </summary>
    static void Hover(CollisionTriggerTool tool, Collider2D target, System.Action<CollisionTriggerTool> hover, float wait)
    {
        tool.currentCollider = target;
        hover(tool);
        Host.Run(wait);
    }

    [Fact]
    public void StartLoadsTheRoomsAndTheNecklaceThenOpensTheRepair()
    {
        Game.Reset();
        Level19PageManager page = Level19();
        // At 0.5 s the backgrounds and necklace sprites are loaded and LV.6 plays; 1.5 s more, 2 s
        // in all, brings the map button to y = -60 and shows the middle anchor and all three
        // hints.
        Host.Run(0.5f);

        Assert.Same(BasePageManager.loadedSprite["bg/musicroombg.png"], page.viewController.bg.sprite);
        Assert.Same(BasePageManager.loadedSprite["computer/bg.png"], page.viewController.bg2.sprite);
        Assert.NotNull(page.viewController.bg4.sprite);
        Assert.Equal(4f, page.storyController.chain.sprite.rect.width);
        Assert.Equal(4f, page.storyController.gem.sprite.rect.width);
        Assert.NotNull(page.storyController.pendant.sprite);
        Assert.True(Game.Playing("LV.6"));
        Host.Run(1.5f);
        Assert.Equal(-60f, page.uiController.btnMap.anchoredPosition.y, 3);
        Assert.True(page.uiController.Middle_Anchor.gameObject.activeSelf);
        Assert.True(Tip(page.uiController.btnDisplay) && Tip(page.uiController.btnMainFrame) && Tip(page.uiController.btnKeyboard));
    }

    /// <summary>The level started and its main frame popup shown.</summary>
    static Level19PageManager OpenMainFrame()
    {
        Game.Reset();
        Level19PageManager page = Level19();
        // Two seconds lets start-up finish before the click; 2.5 s after it the popup is open and
        // Popup can find it.
        Host.Run(2f);
        page.uiController.OnClickMainFrame();
        Host.Run(2.5f);
        return page;
    }

    [Fact]
    public void MainFrameIsOpenedRewiredClosedAndGivenItsDisc()
    {
        Level19PageManager page = OpenMainFrame();
        MainFrameController frame = Popup<MainFrameController>();
        CollisionTriggerTool driver = frame.container.Find("Tool1").GetComponent<CollisionTriggerTool>();
        Collider2D[] screws = Enumerable.Range(1, 4).Select(i => frame.container.Find("screw" + i).GetComponent<Collider2D>()).ToArray();

        // First pass: unscrewing each of the four screws hides it, then the screwdriver hides and
        // the cover becomes draggable.
        foreach (Collider2D screw in screws)
            Hover(driver, screw, frame.OnHoverScrew, 1.6f);
        Host.Run(0.6f);
        Assert.All(screws, s => Assert.False(s.gameObject.activeSelf));
        Assert.False(driver.gameObject.activeSelf);
        Assert.True(frame.ToolCover.drager.enabled);

        // Dropping the cover on cover1 halves its scale and starts the spark; the wire button
        // stops the spark at once, before any time runs.
        Hover(frame.ToolCover, Collider(frame, "cover1"), frame.OnOpenCover, 2.6f);
        Assert.Equal(0.5f, frame.ToolCover.transform.localScale.x, 3);
        Assert.True(frame.spark.isPlaying);
        frame.OnButtonWire();
        Assert.False(frame.spark.isPlaying);
        Host.Run(2.5f);
        WirePopupController wire = Popup<WirePopupController>();
        // Hovering holes 1, 2 and 3 in turn connects every wire so OnComplete can close the popup;
        // the frame then disables its wire button and shows the second cover collider.
        for (int n = 1; n <= 3; n++)
            wire.OnWireHoverHole(n);
        wire.OnComplete();
        Host.Run(4f);
        Assert.False(frame.btnWire.interactable);
        Assert.True(frame.coverCollider2.gameObject.activeSelf);

        // The second drop restores scale 1, moves the cover to frame.outside and brings back the
        // screwdriver and screws; at 2.2 s per screw the second pass destroys them, which Unity's
        // overloaded == reports as null.
        Hover(frame.ToolCover, frame.coverCollider2.GetComponentInChildren<Collider2D>(), frame.OnOpenCover, 2.6f);
        Assert.Equal(1f, frame.ToolCover.transform.localScale.x, 3);
        Assert.Same(frame.outside, frame.ToolCover.transform.parent);
        Assert.True(driver.gameObject.activeSelf && screws.All(s => s.gameObject.activeSelf));
        foreach (Collider2D screw in screws)
            Hover(driver, screw, frame.OnHoverScrew, 2.2f);
        Assert.All(screws, s => Assert.True(s == null));
        Assert.True(frame.btnDvd.gameObject.activeSelf);

        // The first DVD press enables dvd3 and shows the disc; once the disc is dropped on the
        // tray and sits under dvd2, a second press shows dvd1, hides dvd3 and swaps Close for
        // Complete.
        frame.OnButtonDvd();
        Host.Run(1f);
        Assert.True(frame.dvd3.enabled);
        CollisionTriggerTool disc = frame.container.Find("Tool2").GetComponent<CollisionTriggerTool>();
        Assert.True(disc.gameObject.activeSelf);
        Hover(disc, Collider(frame, "tray"), frame.OnHoverDvd, 1.6f);
        Assert.Same(frame.dvd2.transform, disc.transform.parent);
        frame.OnButtonDvd();
        Host.Run(1f);
        Assert.True(frame.dvd1.enabled && !frame.dvd3.enabled);
        Assert.True(frame.btnComplete.gameObject.activeSelf && !frame.btnClose.gameObject.activeSelf);

        // Completing sets STEP_1, locks the main frame button and leaves hints on the other two
        // rooms.
        frame.OnComplete();
        Host.Run(5f);
        Assert.True(page.STEP_1);
        Assert.False(page.uiController.btnMainFrame.interactable);
        Assert.True(Tip(page.uiController.btnDisplay) && Tip(page.uiController.btnKeyboard));
    }

    [Fact]
    public void WiresStopTheirSparksAndClosingUnfinishedRelightsTheFrame()
    {
        Level19PageManager page = OpenMainFrame();
        MainFrameController frame = Popup<MainFrameController>();
        frame.OnButtonWire();
        Host.Run(2.5f);
        WirePopupController wire = Popup<WirePopupController>();
        // All six sparks play while no wire is connected.
        Assert.All(wire.spark, s => Assert.True(s.isPlaying));

        // Connecting wire 2 shows both its ends and stops only sparks 2 and 3, so wire n matches
        // sparks 2n-2 and 2n-1; with one wire of three done, Complete stays hidden.
        wire.OnWireHoverHole(2);
        Assert.True(wire.lines.Find("2_1").gameObject.activeSelf && wire.lines.Find("2_2").gameObject.activeSelf);
        Assert.Equal(new[] { true, true, false, false, true, true }, wire.spark.Select(s => s.isPlaying));
        Assert.False(wire.btnComplete.gameObject.activeSelf);
        // Closing early destroys the popup and relights the main frame spark.
        wire.OnBtnClose();
        Host.Run(2f);
        Assert.True(frame.spark.isPlaying);
        Assert.True(wire == null);
    }

    [Fact]
    public void DisplayClosedUnfinishedGivesTheHintsBackThenDisplayAndKeyboardCompleteAndNextShows()
    {
        Game.Reset();
        Level19PageManager page = Level19();
        Host.Run(2f);
        page.uiController.OnClickDisplay();
        Host.Run(2.5f);
        // Closing the display before any step is done puts all three hints back.
        Popup<DisplayController>().OnBtnClose();
        Host.Run(2f);
        Assert.True(Tip(page.uiController.btnDisplay) && Tip(page.uiController.btnMainFrame) && Tip(page.uiController.btnKeyboard));
        // STEP_1 is set directly so the display can complete without the main frame; after STEP_2,
        // Next stays hidden and only appears once the keyboard sets STEP_3.
        page.STEP_1 = true;
        page.uiController.OnClickDisplay();
        Host.Run(2.5f);
        Popup<DisplayController>().OnComplete();
        Host.Run(4f);
        Assert.True(page.STEP_2);
        Assert.False(page.uiController.btnNext.gameObject.activeSelf);
        Assert.True(Tip(page.uiController.btnKeyboard));

        page.uiController.OnClickKeyboard();
        Host.Run(2.5f);
        Popup<KeyboardController>().OnComplete();
        Host.Run(4f);
        Assert.True(page.STEP_3);
        Assert.False(page.uiController.btnKeyboard.interactable);
        Assert.True(page.uiController.btnNext.gameObject.activeSelf);
    }

    [Fact]
    public void MonitorShowsBothRoomsThenTheLevelCanEnd()
    {
        Game.Reset();
        Level19PageManager page = Level19();
        Level19PageUIController ui = page.uiController;
        Host.Run(2f);
        // With all three steps set, Next switches to LV.5 and within 4.5 s scales the middle
        // anchor to 2 and opens the monitor under Middle_Anchor2.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = true;
        ui.OnClickNext();
        Assert.True(Game.Playing("LV.5"));
        Host.Run(4.5f);
        Assert.Equal(2f, ui.Middle_Anchor.localScale.x, 3);
        MonitorController monitor = Game.canvas.Find("Middle_Anchor2").GetComponentInChildren<MonitorController>();
        Assert.True(Tip(monitor.btnLockerRoom));

        // Each fast-forward moves on one still, which the test identifies by sprite width; the
        // handle sits at -120 + 118 × still, giving -2, 116 and 234 for stills 1 to 3, each with
        // its own clip.
        monitor.OnButtonLockerRoom();
        monitor.OnButtonPlay();
        for (int still = 1; still <= 3; still++)
        {
            Host.Run(2.6f);
            Assert.Equal(still, monitor.videoscreen.sprite.rect.width);
            Assert.True(Game.Playing("locker_room_" + still));
            Assert.Equal(-120f + 118 * still, monitor.processhandle.localPosition.x, 2);
            if (still < 3)
                monitor.OnButtonFastForward();
        }
        // After the third still, fast-forward is disabled and Return is hinted; returning disables
        // Return and moves the hint to the music room.
        Assert.True(Tip(monitor.btnReturn) && !monitor.btnFastForward.interactable);
        monitor.OnButtonReturn();
        Assert.False(monitor.btnReturn.interactable);
        Assert.True(Tip(monitor.btnMusicRoom));

        // The music room plays stills 4 to 6 the same way; returning from it enables Close and
        // hints it.
        monitor.OnButtonMusicRoom();
        monitor.OnButtonPlay();
        for (int still = 4; still <= 6; still++)
        {
            Host.Run(2.6f);
            Assert.Equal(still, monitor.videoscreen.sprite.rect.width);
            if (still < 6)
                monitor.OnButtonFastForward();
        }
        monitor.OnButtonReturn();
        Assert.True(monitor.btnClose.interactable && Tip(monitor.btnClose));
        // Closing sets STEP_4 and restores LV.6; two seconds later the anchor is back at scale 1
        // and Next shows.
        monitor.OnButtonClose();
        Host.Run(5f);
        Assert.True(page.STEP_4);
        Assert.True(Game.Playing("LV.6"));
        Host.Run(2f);
        Assert.Equal(1f, ui.Middle_Anchor.localScale.x, 3);
        Assert.True(ui.btnNext.gameObject.activeSelf);
    }

    [Fact]
    public void LisaCallsAndAnsweringEndsTheChapter()
    {
        Game.Reset();
        Level19PageManager page = Level19();
        Level19PageUIController ui = page.uiController;
        Host.Run(2f);
        // Sets the private m_step to 2 by reflection so OnClickNext handles that step; the click
        // hides the middle anchor at once, and 3.6 s later the phone rings with only the first
        // contact shown.
        typeof(Level19PageUIController).GetField("m_step", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ui, 2);
        ui.OnClickNext();
        Assert.False(ui.Middle_Anchor.gameObject.activeSelf);
        Host.Run(3.6f);

        Assert.NotNull(page.viewController.facetimeframe.sprite);
        PhoneController phone = Popup<PhoneController>();
        Assert.True(phone.phoneto.Find("lisa").gameObject.activeSelf && !phone.phoneto.Find("aaron").gameObject.activeSelf);
        Assert.True(Game.Playing("phone ring"));
        // Answering stops the ring within 0.5 s; 6 s later the phone is gone, currentLv is saved
        // as 1 and one level counts complete, and 1.2 s more gives the chapter loader MapPage.
        Game.AnswerPhone();
        Host.Run(0.5f);
        Assert.False(Game.Playing("phone ring"));
        Host.Run(6f);
        Assert.True(phone == null);
        Assert.Equal(1, PlayerPrefs.GetInt("currentLv", 0));
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        Host.Run(1.2f);
        Assert.Equal("MapPage", Loading2.Instance.nextScene);
    }
}
