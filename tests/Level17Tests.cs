/*
 * Plays level 17 step by step. The broom sweeps rubbish, the duster wipes stains and three books
 * go onto the shelf. Then the piano, staff and violin popups each finish a step until all six
 * steps open Next and save the level. Level17 registers the instrument prefabs and builds the page
 * with draggable tools made by Game.Tool. Target gives anything a tool acts on a box collider.
 * Hover sets a tool's currentCollider and calls a hover handler directly, and Steps presets the
 * earlier flags so a test can begin mid-level. Completion rates are checked as hover counts times
 * 0.0055.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class Level17Tests : GameTest
{
    /// <summary>
    /// The three prefabs are registered under the names the instrument clicks load. With lockedBook
    /// set, book1 gets a ToolIconButton with lockImg, which keeps it locked on the shelf until all
    /// content is bought.
    /// </summary>
    static Level17PageManager Level17(bool lockedBook = false)
    {
        Host.RegisterPrefab("Piano", () => Host.Build<PianoController>(Piano).gameObject);
        Host.RegisterPrefab("Staff", () => Host.Build<StaffController>(Staff).gameObject);
        Host.RegisterPrefab("Vinlon", () => Host.Build<ViolinController>(v => Locked(v.content)).gameObject);
        return Host.Build<Level17PageManager>(page =>
        {
            Level17PageUIController ui = page.uiController;
            foreach (RectTransform b in new[] { ui.btnPiano, ui.btnViolin, ui.btnStaff })
            {
                // Each instrument button starts disabled with its arrow hidden. Shelving the third
                // book enables the button and shows the arrow.
                Game.AddButton(b).enabled = false;
                Game.Child<RectTransform>(b, "Arrow").gameObject.SetActive(false);
            }
            ui.btnNext.gameObject.SetActive(false);
            ui.process.gameObject.SetActive(false);
            ui.piano.gameObject.AddComponent<Image>();
            Game.Tool(ui.besom);
            Game.Child<ParticleSystem>(ui.besom, "dust");
            Game.Tool(ui.duster);
            foreach (RectTransform book in new[] { ui.book1, ui.book2, ui.book3 })
                Game.Tool(book, Game.Child<RectTransform>(ui.Cotainer, book.name + "Image")).doubleLock = book == ui.book1;
            if (lockedBook)
                Game.Child<Image>(ui.book1.gameObject.AddComponent<ToolIconButton>(), "lockImg");
            page.viewController.good.gameObject.SetActive(false);
            // These are three stains with colliders for the duster to hover.
            page.viewController.smirch = Enumerable.Range(0, 3).Select(i => Target<SpriteRenderer>(page.viewController, "smirch" + i)).ToArray();
        });
    }

    /// <summary>
    /// Puts a tool with a lockImg child under content. This is the lock that a paid all-content Buy
    /// removes.
    /// </summary>
    static void Locked(Component content)
    {
        Game.Child<Image>(Game.Child<ToolIconButton>(content, "tool"), "lockImg");
    }

    /// <summary>
    /// Builds eight paint slots, each with a hidden select marker and a button image. The paint
    /// list and the complete button start hidden, because the wipe and paint steps are what show
    /// them.
    /// </summary>
    static void Piano(PianoController p)
    {
        p.preLoadTextures = new[] { Game.Sprite("instrument/bg.png"), Game.Sprite("instrument/piano.png"), Game.Sprite("instrument/dust.png") };
        p.paint = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            RectTransform slot = Game.Child<RectTransform>(p.content, "paint" + i);
            Game.Child<RectTransform>(slot, "select").gameObject.SetActive(false);
            p.paint[i] = Game.AddButton(Game.Child<Image>(slot, "button"));
        }
        p.scrollview.gameObject.SetActive(false);
        p.btnComplete.gameObject.SetActive(false);
        Locked(p.content);
    }

    static void Staff(StaffController s)
    {
        s.preLoadTextures = new[] { Game.Sprite("instrument/bg.png"), Game.Sprite("instrument/line.png") };
        // Bottom slots are placed at x 100, 200 and 300, all at y -300. Each top part becomes a
        // draggable tool, and each same-named target point gets a collider.
        for (int i = 1; i <= 3; i++)
        {
            Game.Child<RectTransform>(s.bottomPartsPoints, "part" + i).localPosition = new Vector3(100 * i, -300, 0);
            Game.Tool(Game.Child<RectTransform>(s.topParts, "part" + i));
            Target<RectTransform>(s.topPartsPoints, "part" + i);
        }
        s.btnComplete.gameObject.SetActive(false);
    }

    /// <summary>Something a tool acts on: an object with a box collider.</summary>
    static T Target<T>(Component parent, string name) where T : Component
    {
        T target = Game.Child<T>(parent, name);
        target.gameObject.AddComponent<BoxCollider2D>();
        return target;
    }

    /// <summary>
    /// Points tool at target's collider and calls the handler the given number of times. The
    /// completion rates below are counted in these calls.
    /// </summary>
    static void Hover(CollisionTriggerTool tool, Component target, System.Action<CollisionTriggerTool> hover, int times = 1)
    {
        tool.currentCollider = target.GetComponent<Collider2D>();
        for (int i = 0; i < times; i++)
            hover(tool);
    }

    /// <summary>
    /// Sets the first done step flags true and the rest false, so a test can start past those
    /// steps.
    /// </summary>
    static void Steps(GamePageManager page, int done)
    {
        page.STEP_1 = done >= 1;
        page.STEP_2 = done >= 2;
        page.STEP_3 = done >= 3;
    }

    /// <summary>
    /// Reads whether the Arrow child made by Level17 or Game.Tool is shown. The tests use it as the
    /// cue for which control is next.
    /// </summary>
    static bool Arrow(RectTransform t) => t.Find("Arrow").gameObject.activeSelf;

    [Fact]
    public void StartDropsTheTopButtonsAndSlidesInTheDraggableBroom()
    {
        Game.Reset();
        Level17PageUIController ui = Level17().uiController;
        // At 2.5 s the top buttons are down at -60, and the broom has slid in to x -77 with its
        // drag on and its arrow shown.
        Host.Run(2.5f);

        Assert.Equal(-60f, ui.btnMap.anchoredPosition.y, 3);
        Assert.Equal(-77f, ui.besom.localPosition.x, 3);
        Assert.True(ui.besom.GetComponent<UGUIDrag>().enabled);
        Assert.True(Arrow(ui.besom));
    }

    [Fact]
    public void BroomSweepsThreePiecesThenTheDusterTakesOver()
    {
        Game.Reset();
        Level17PageManager page = Level17();
        Host.Run(2.5f);
        CollisionTriggerTool broom = page.uiController.besom.GetComponent<CollisionTriggerTool>();
        for (int i = 0; i < 3; i++)
        {
            SpriteRenderer rubbish = Target<SpriteRenderer>(page.viewController, "rubbish" + i);
            // Each sweep raises one input block while the rubbish goes, and 1.5 s later the
            // rubbish is destroyed and the block is released. Step 1 is set only after a further
            // 1.5 s following the third piece, and the duster then slides in to x -15 with its
            // drag on.
            Hover(broom, rubbish, page.viewController.OnHoverRubbish);
            Assert.Equal(1, Game.Blocks);
            Host.Run(1.5f);
            Assert.True(rubbish == null);
            Assert.Equal(0, Game.Blocks);
            Assert.False(page.STEP_1);
        }
        Host.Run(1.5f);
        Assert.True(page.STEP_1);
        Assert.Equal(-15f, page.uiController.duster.localPosition.x, 3);
        Assert.True(page.uiController.duster.GetComponent<UGUIDrag>().enabled);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DusterCleansThreeStainsThenTheShelfOpens(bool lockedBook)
    {
        Game.Reset();
        Level17PageManager page = Level17(lockedBook);
        Level17PageUIController ui = page.uiController;
        Host.Run(0.5f);
        Steps(page, 1);
        CollisionTriggerTool duster = ui.duster.GetComponent<CollisionTriggerTool>();
        SpriteRenderer[] stains = page.viewController.smirch;

        // 65 hovers on one stain take its alpha to 0.025. Tool id 1 shows the rate as 65*0.0055 =
        // 0.3575, and the stain is not destroyed yet.
        Hover(duster, stains[0], page.viewController.OnHoverDuster, 65);
        Assert.Equal(0.025f, stains[0].color.a, 3);
        ui.ToolProcessStart(1);
        Host.Step();
        Assert.Equal(65 * 0.0055f, ui.process.size, 3);
        Host.Step();
        Assert.False(stains[0] == null);
        foreach (SpriteRenderer stain in stains)
            Hover(duster, stain, page.viewController.OnHoverDuster, stain == stains[0] ? 1 : 66);
        Host.Step();
        Assert.True(stains.All(s => s == null));
        Assert.Equal(198 * 0.0055f, page.viewController.cleanCompleteRate, 3);
        Assert.False(page.STEP_2);

        // Once the duster is put back, the shelf opens within 2.7 s. Middle_Anchor is scaled 1.8,
        // book1's drag and doubleLock depend on whether it is locked, and books 2 and 3 can be
        // dragged.
        duster.drager.BackPosition();
        Host.Run(2.7f);
        Assert.True(page.STEP_2);
        Assert.Equal(1.8f, ui.Middle_Anchor.localScale.x, 3);
        Assert.Equal(!lockedBook, ui.book1.GetComponent<UGUIDrag>().enabled);
        Assert.Equal(!lockedBook, ui.book1.GetComponent<CollisionTriggerTool>().doubleLock);
        Assert.True(ui.book2.GetComponent<UGUIDrag>().enabled && ui.book3.GetComponent<UGUIDrag>().enabled);
    }

    [Fact]
    public void ThreeBooksShelvedBringTheInstrumentsOn()
    {
        Game.Reset();
        Level17PageManager page = Level17();
        Level17PageUIController ui = page.uiController;
        Host.Run(0.5f);
        Steps(page, 2);
        foreach (RectTransform book in new[] { ui.book1, ui.book2, ui.book3 })
        {
            // Each book's slot starts hidden. One hover shows the slot and hides the book within
            // 0.5 s. After the third book step 3 is set, and 2.1 s later Middle_Anchor is back at
            // scale 1 and all three instrument buttons are enabled with arrows.
            SpriteRenderer slot = Target<SpriteRenderer>(page.viewController, book.name + "Slot");
            slot.enabled = false;
            Hover(book.GetComponent<CollisionTriggerTool>(), slot, page.viewController.OnHoverBook);
            Host.Run(0.5f);
            Assert.True(slot.enabled);
            Assert.False(book.gameObject.activeSelf);
        }
        Assert.True(page.STEP_3);
        Host.Run(2.1f);
        Assert.Equal(1f, ui.Middle_Anchor.localScale.x, 3);
        foreach (RectTransform b in new[] { ui.btnPiano, ui.btnViolin, ui.btnStaff })
            Assert.True(b.GetComponent<Button>().enabled && Arrow(b));
    }

    [Fact]
    public void PianoIsWipedThenPaintedAndTheRoomsPianoTakesThePaint()
    {
        Game.Reset();
        Level17PageManager page = Level17();
        Level17PageUIController ui = page.uiController;
        Host.Run(0.5f);
        ui.OnClickPiano();
        Host.Run(2.5f);
        PianoController piano = Game.canvas.Find("Middle_Anchor").GetComponentInChildren<PianoController>();
        // Sprites are told apart by rect width. The eighth paint button shows a sprite 8 wide, and
        // paint 5 later shows as width 5.
        Assert.Equal(8f, piano.paint[7].image.sprite.rect.width);

        CollisionTriggerTool cloth = Game.Tool(piano.tool1);
        CollisionTriggerTool brush = Game.Tool(Game.Child<RectTransform>(piano, "brush"));
        for (int i = 0; i < 3; i++)
            Hover(cloth, Target<Image>(piano, "crack" + i), piano.OnHoverCrack, 66);
        cloth.drager.BackPosition();
        Host.Run(0.5f);
        Assert.False(cloth.gameObject.activeSelf);
        Assert.False(piano.scrollview.gameObject.activeSelf);
        // Before any scratch, tool 3 reads 0. Tool 2 reads 1 even though crackCompleteRate reaches
        // 1.089, so the bar stops at 1.
        ui.ToolProcessStart(3);
        Host.Step();
        Assert.Equal(0f, ui.process.size);
        ui.ToolProcessStart(2);
        Host.Step();
        Assert.Equal(1f, ui.process.size);
        for (int i = 0; i < 3; i++)
            Hover(brush, Target<Image>(piano, "scratch" + i), piano.OnHoverScratch, 66);
        Assert.Equal(198 * 0.0055f, piano.crackCompleteRate, 3);
        Assert.Equal(198 * 0.0055f, piano.scratchCompleteRate, 3);
        brush.drager.BackPosition();
        Host.Run(0.5f);
        Assert.True(piano.scrollview.gameObject.activeSelf);

        // Choosing paint 3 and then paint 5 moves the select marker from slot index 2 to index 4.
        // It sets step 4, swaps Close for Complete, hides the dust and puts the width-5 sprite on
        // both the popup's piano and the room's.
        piano.ChangePaint(3);
        piano.ChangePaint(5);
        Host.Step();
        Assert.False(piano.paint[2].transform.parent.Find("select").gameObject.activeSelf);
        Assert.True(piano.paint[4].transform.parent.Find("select").gameObject.activeSelf);
        Assert.True(page.STEP_4 && piano.btnComplete.gameObject.activeSelf && !piano.btnClose.gameObject.activeSelf);
        Assert.False(piano.dust.gameObject.activeSelf);
        Assert.Equal(5f, piano.piano.sprite.rect.width);
        Assert.Equal(5f, ui.piano.GetComponent<Image>().sprite.rect.width);

        // Complete closes the popup within 5 s and keeps the paint on the view's piano. It hides
        // the piano button and leaves the arrows on violin and staff.
        piano.OnComplete();
        Host.Run(5f);
        Assert.Equal(5f, page.viewController.piano.sprite.rect.width);
        Assert.True(piano == null);
        Assert.False(ui.btnPiano.gameObject.activeSelf);
        Assert.True(Arrow(ui.btnViolin) && Arrow(ui.btnStaff));
    }

    [Fact]
    public void StaffPartsLandOnTheirSlotsInNameOrderThenComplete()
    {
        Game.Reset();
        Level17PageManager page = Level17();
        Host.Run(0.5f);
        page.uiController.OnClickStaff();
        // By 6.5 s each part has moved to its bottom slot, with part2 at (200, -300), and can be
        // dragged.
        Host.Run(6.5f);
        StaffController staff = Game.canvas.GetComponentInChildren<StaffController>();
        Transform part2 = staff.topParts.Find("part2");
        Assert.True(new Vector3(200, -300, 0) == part2.localPosition);
        Assert.True(part2.GetComponent<UGUIDrag>().enabled);

        // Parts are dropped out of order but end up in topParts sorted by name. Each drop is given
        // 2.6 s to settle.
        foreach (string name in new[] { "part2", "part3", "part1" })
        {
            Hover(staff.topParts.Find(name).GetComponent<CollisionTriggerTool>(), staff.topPartsPoints.Find(name), staff.OnPartHover);
            Host.Run(2.6f);
        }
        Assert.Equal(new[] { "part1", "part2", "part3" }, staff.topParts.Cast<Transform>().Select(t => t.name));
        Assert.True(staff.btnComplete.gameObject.activeSelf && !staff.btnClose.gameObject.activeSelf);

        // Completing the staff sets step 6 and makes its button non-interactable. The arrow goes
        // back to the piano, which is not done yet in this test.
        staff.OnComplete();
        Host.Run(4f);
        Assert.True(page.STEP_6);
        Assert.False(page.uiController.btnStaff.GetComponent<Button>().interactable);
        Assert.True(Arrow(page.uiController.btnPiano));
    }

    [Fact]
    public void ViolinCompleteSetsItsStepAndTheLevelEndsWhenAllSixAreDone()
    {
        Game.Reset();
        Level17PageManager page = Level17();
        Level17PageUIController ui = page.uiController;
        Host.Run(2f);
        // Every step except 5 is set, so the violin's completion finishes the level. Step 5 is set
        // 0.1 s after OnComplete, and within 4 s more the popup is gone, Next is shown and the map
        // level is 5.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_4 = page.STEP_6 = true;
        ui.OnClickViolin();
        Host.Run(2.5f);
        ViolinController violin = Game.canvas.GetComponentInChildren<ViolinController>();
        violin.OnComplete();
        Host.Run(0.1f);
        Assert.True(page.STEP_5);
        Host.Run(4f);
        Assert.True(violin == null);
        Assert.True(ui.btnNext.gameObject.activeSelf);
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());

        // Next shows good and hides Middle_Anchor at once. 3.6 s later currentLv is saved as 5 and
        // the loading page is active.
        ui.OnClickNext();
        Assert.True(page.viewController.good.gameObject.activeSelf);
        Assert.False(ui.Middle_Anchor.gameObject.activeSelf);
        Host.Run(3.6f);
        Assert.Equal(5, PlayerPrefs.GetInt("currentLv", 0));
        Assert.Equal("LoadingPage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuyingAllContentUnlocksThePianoAndViolinToolsAndTheFirstBook()
    {
        Game.Reset();
        Level17PageUIController ui = Level17(true).uiController;
        Host.Run(0.5f);
        ui.OnClickPiano();
        ui.OnClickViolin();
        Host.Step();
        // The product is marked paid before Buy, so the purchase removes every lockImg placed by
        // Locked and by lockedBook. After that, ShowBookshelf enables book1's drag within 2.1 s.
        PluginManager.Instance.MarkPaid(UnlockManager.all_content);
        UnlockManager.instance.Buy(UnlockManager.all_content);
        Host.Run(0.5f);

        Assert.Null(Game.canvas.GetComponentInChildren<PianoController>().content.Find("tool/lockImg"));
        Assert.Null(Game.canvas.GetComponentInChildren<ViolinController>().content.Find("tool/lockImg"));
        Assert.Null(ui.book1.Find("lockImg"));
        ui.StartCoroutine(ui.ShowBookshelf());
        Host.Run(2.1f);
        Assert.True(ui.book1.GetComponent<UGUIDrag>().enabled);
    }
}
