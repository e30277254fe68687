/*
 * Exercises level 14: the intro and the input block it holds, and the Next button's walk from
 * makeup through dress to the necklace design. It also covers the phone call that ends the level,
 * the step flags that decide completion and map unlock, the progress bar's choice of rate by tool
 * id, the looping hand tip, and the purchase that removes the fourth bar's lock. Level14 builds
 * the page with only the children those paths look up or toggle. The tests move simulated time on
 * and read positions, active flags, playing clips and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class Level14Tests : GameTest
{
    /// <summary>
    /// Places the nine firstBar items at x 10*i and y -50*i so the slide-in has known rest
    /// positions. The ToolIconButton with lockImg in fourthBar is the lock that the all-content
    /// purchase removes.
    /// </summary>
    internal static Level14PageManager Level14()
    {
        return Host.Build<Level14PageManager>(page =>
        {
            Level14PageUIController ui = page.uiController;
            for (int i = 0; i < 9; i++)
                Game.Child<RectTransform>(ui.firstBar, "item" + i).anchoredPosition = new Vector2(10 * i, -50 * i);
            Game.Child<Image>(ui.handTip, "hand");
            ui.btnNext.gameObject.SetActive(false);
            ui.process.gameObject.SetActive(false);
            ToolIconButton locked = Game.Child<ToolIconButton>(ui.fourthBar, "tool");
            Game.Child<Image>(locked, "lockImg");
        });
    }

    [Fact]
    public void StartPlaysTheStoryThenSlidesTheFirstBarInBehindABlock()
    {
        Game.Reset();
        Level14PageManager page = Level14();
        Level14PageUIController ui = page.uiController;
        // At 1.2 s aaronMakeup is shown and the bar is still sliding in: item 1 is 200 left of its
        // rest x of 10, and one input block is up.
        Host.Run(1.2f);

        Assert.True(page.viewController.aaronMakeup.gameObject.activeSelf);
        Assert.True(ui.firstBar.gameObject.activeSelf);
        Assert.Equal(1, Game.Blocks);
        Assert.Equal(-200f + 10, ((RectTransform)ui.firstBar.GetChild(1)).anchoredPosition.x, 3);
        // By 3.0 s the bar rests at x 85, every item is back at 10*i, and the block is released.
        Host.Run(1.8f);
        Assert.Equal(85f, ui.firstBar.anchoredPosition.x, 3);
        for (int i = 0; i < 9; i++)
            Assert.Equal(10f * i, ((RectTransform)ui.firstBar.GetChild(i)).anchoredPosition.x, 3);
        Assert.Equal(0, Game.Blocks);
        // By 3.6 s the top buttons have dropped in: map to y -60, and more-games and photo to
        // -160.
        Host.Run(0.6f);
        Assert.Equal(-60f, ui.btnMap.anchoredPosition.y, 3);
        Assert.Equal(-160f, ui.btnMoregame.anchoredPosition.y, 3);
        Assert.Equal(-160f, ui.btnPhoto.anchoredPosition.y, 3);
    }

    [Fact]
    public void NextGoesFromMakeupToDressToTheDesignThenThePhoneEndsTheLevel()
    {
        Game.Reset();
        Level14PageManager page = Level14();
        Level14PageViewController view = page.viewController;
        // 3.5 s takes the intro past its end, so Next is acted on.
        Host.Run(3.5f);

        page.uiController.OnClickNext();
        Host.Run(1f);
        Assert.False(page.uiController.firstBar.gameObject.activeSelf);
        // The first Next hides firstBar, slides secondBar in to 85, and swaps aaronMakeup for
        // aaronDress.
        Assert.Equal(85f, page.uiController.secondBar.anchoredPosition.x, 3);
        Assert.False(view.aaronMakeup.gameObject.activeSelf);
        Assert.True(view.aaronDress.gameObject.activeSelf);

        page.uiController.OnClickNext();
        Host.Run(1.5f);
        Assert.Equal(85f, page.uiController.thirdBar.anchoredPosition.x, 3);
        // The second Next moves secondBar out to -150 as thirdBar comes in at 85. It also enters
        // the design module, shows the design and mineral, swaps bg for bg2 and plays design.
        Assert.Equal(-150f, page.uiController.secondBar.anchoredPosition.x, 3);
        Assert.True(Game.Entered("salon2.0_noncore_necklacedesign", true));
        Assert.True(view.necklaceDesign.gameObject.activeSelf && view.mineral.gameObject.activeSelf);
        Assert.False(view.bg.gameObject.activeSelf);
        Assert.True(view.bg2.gameObject.activeSelf);
        Assert.True(Game.Playing("design"));

        page.uiController.OnClickNext();
        // 3.6 s after the third Next the design is hidden and the Phone prefab from Game.Reset is
        // up. Its aaron child is active and its lisa child is not, and the ring is playing.
        Host.Run(3.6f);
        Assert.False(view.necklaceDesign.gameObject.activeSelf);
        PhoneController phone = Game.canvas.GetComponentInChildren<PhoneController>();
        Assert.True(phone.phoneto.Find("aaron").gameObject.activeSelf);
        Assert.False(phone.phoneto.Find("lisa").gameObject.activeSelf);
        Assert.True(Game.Playing("phone ring"));

        // AnswerPhone drags the phone onto its target 300 to the right in 50-unit steps, and
        // phoneto is hidden as soon as the drag ends.
        Game.AnswerPhone();
        Assert.False(phone.phoneto.gameObject.activeSelf);
        // After the call the ring stops within 2 s and quanpingParticle plays. By 5 s the phone
        // popup is destroyed and levelfinishParticle plays. 2 s later currentLv is saved as 2 and
        // the loading page is active, bound for MapPage.
        Host.Run(2f);
        Assert.False(Game.Playing("phone ring"));
        Assert.True(page.quanpingParticle.isPlaying);
        Host.Run(3f);
        Assert.True(phone == null);
        Assert.True(page.levelfinishParticle.isPlaying);
        Host.Run(2f);
        Assert.Equal(2, PlayerPrefs.GetInt("currentLv", 0));
        Assert.Equal("MapPage", UnlockManager.loadingScenes);
        Assert.Equal("LoadingPage", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// With five of the six steps done the level stays open. With all six it completes, shows Next
    /// and sets the map level: 1 becomes 2, while 4 stays 4.
    /// </summary>
    [Theory]
    [InlineData(5, 1, false, 1)]
    [InlineData(6, 1, true, 2)]
    [InlineData(6, 4, true, 4)]
    public void LevelCompletesWithAllSixStepsAndNeverLowersTheMap(int steps, int unlocked, bool complete, int map)
    {
        Game.Reset();
        UnlockManager.instance.SetMapLevel(unlocked);
        Level14PageManager page = Level14();
        // Steps one to five are set directly, and the case decides step six.
        page.STEP_1 = page.STEP_2 = page.STEP_3 = page.STEP_4 = page.STEP_5 = true;
        page.STEP_6 = steps == 6;

        Assert.Equal(complete, page.CheckLevelComplete());
        Assert.Equal(complete, page.uiController.btnNext.gameObject.activeSelf);
        Assert.Equal(map, UnlockManager.instance.GetUnlockMapLevel());
    }

    [Fact]
    public void ProgressBarFollowsTheRateOfTheToolInUse()
    {
        Game.Reset();
        Level14PageManager page = Level14();
        Level14PageUIController ui = page.uiController;
        Level14PageViewController view = page.viewController;
        Host.Step();
        ui.tool1.completePecent = 0.1f;
        view.windCompleteRate = 0.3f;
        view.sprayCompleteRate = 0.5f;
        view.meltCompleteRate = 0.9f;
        view.hammerCompleteRate = 0.7f;
        view.crackCompleteRate = 0.6f;
        view.rustCompleteRate = 0.8f;

        // Tool ids pair by index with the rates set above: 1 reads tool1.completePecent, 3 wind, 5
        // spray, 9 melt, 10 hammer, 11 crack and 12 rust.
        int[] tools = { 1, 3, 5, 9, 10, 11, 12 };
        float[] rates = { 0.1f, 0.3f, 0.5f, 0.9f, 0.7f, 0.6f, 0.8f };
        for (int i = 0; i < tools.Length; i++)
        {
            ui.ToolProcessStart(tools[i]);
            // The bar is checked only after a Step, because its size is updated on a frame rather
            // than by the call itself.
            Host.Step();
            Assert.True(ui.process.gameObject.activeSelf);
            Assert.Equal(rates[i], ui.process.size);
        }
        // ToolProcessEnd hides the bar. It leaves hammerStatus set when the last tool started was
        // 12, and clears it when the last tool was 10.
        view.hammerStatus = true;
        ui.ToolProcessEnd();
        Assert.False(ui.process.gameObject.activeSelf);
        Assert.True(view.hammerStatus);
        ui.ToolProcessStart(10);
        ui.ToolProcessEnd();
        Assert.False(view.hammerStatus);
    }

    [Fact]
    public void HandTipLoopsUntilHidden()
    {
        Game.Reset();
        Level14PageUIController ui = Level14().uiController;
        ui.HideHandTip();
        Assert.False(ui.handTip.gameObject.activeSelf);

        // The hand moves from 0 to 100 over 1 s and loops. At 1.25 s it sits at 100, and 0.5 s
        // later it is back near 0.
        ui.ShowHandTip(Vector3.zero, new Vector3(100, 0, 0), 1f);
        Host.Run(1.25f);
        Assert.Equal(100f, ui.handTip.position.x, 3);
        Host.Run(0.5f);
        Assert.InRange(ui.handTip.position.x, 0f, 1f);
        // Hiding the hand deactivates it within 0.5 s, and it stays near its start point.
        ui.HideHandTip();
        Host.Run(0.5f);
        Assert.False(ui.handTip.gameObject.activeSelf);
        Assert.InRange(ui.handTip.position.x, 0f, 1f);
    }

    [Fact]
    public void BuyingAllContentUnlocksTheFourthBarsTools()
    {
        Game.Reset();
        Level14PageManager page = Level14();
        Host.Step();
        // This Buy comes before MarkPaid, so the lock stays. Once the product is marked paid, the
        // same Buy removes lockImg from fourthBar's tool.
        UnlockManager.instance.Buy(UnlockManager.all_content);
        Host.Run(0.5f);
        Assert.NotNull(page.uiController.fourthBar.Find("tool/lockImg"));

        PluginManager.Instance.MarkPaid(UnlockManager.all_content);
        UnlockManager.instance.Buy(UnlockManager.all_content);
        Host.Run(0.5f);
        Assert.Null(page.uiController.fourthBar.Find("tool/lockImg"));
    }
}
