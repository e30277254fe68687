/*
 * Tests the map page built by Game.Map: unlocked and ticked levels, the sound toggle, level
 * picking, home, the store, the rate prompt and visit tracking. Each test resets the game, sets
 * UnlockManager or PlayerPrefs state, builds the map, runs 0.5 s so it has set itself up, then
 * reads the UI controller or the saved values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    [Fact]
    public void MapShowsTheUnlockedLevelsTheirTicksAndTheCurrentOne()
    {
        Game.Reset();
        // With three levels unlocked and level 2 current, the first three of six are opaque and
        // clickable, the rest at alpha 0.5 and disabled, ticks show on the first two, and the
        // marker sits at (194, -167).
        UnlockManager.instance.SetMapLevel(3);
        UnlockManager.currentLv = 2;
        MapPageManager map = Game.Map();
        Host.Run(0.5f);
        MapUIController ui = map.uiController;

        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(i < 3 ? 1f : 0.5f, ui.lv[i].color.a);
            Assert.Equal(i < 3, ui.lv[i].GetComponent<Button>().enabled);
            Assert.Equal(i < 2, ui.yes[i].gameObject.activeSelf);
        }
        Assert.True(new Vector3(194, -200 + 33, 0) == ui.next.localPosition);
        Assert.Same(BasePageManager.loadedSprite["bg/mapbg.png"], ui.bg.sprite);

        // After the complete count is saved, rerunning Init adds the tick on the third level.
        UnlockManager.instance.SaveLvCompleteCount();
        ui.Init();
        Assert.True(ui.yes[2].gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void SoundToggleShowsAndSavesTheMuteSetting(int saved, bool muted)
    {
        // A saved 0 shows the toggle on, as muted; one click saves the opposite value and sets the
        // volume to match, so 0 becomes 1 with volume 1.
        Game.Reset();
        PlayerPrefs.SetInt("audio", saved);
        MapPageManager map = Game.Map();
        Host.Run(0.5f);
        Toggle sound = map.uiController.btnSound;

        Assert.Equal(muted, sound.isOn);
        Assert.True(Host.Click(sound.gameObject));
        Assert.True(Game.Playing("button_common"));
        Assert.Equal(muted ? 1 : 0, PlayerPrefs.GetInt("audio", -1));
        Assert.Equal(muted ? 1f : 0f, AudioListener.volume);
    }

    [Fact]
    public void PickingALevelSavesItAndGoesThroughTheLoadingPage()
    {
        Game.Reset();
        MapPageManager map = Game.Map();
        Host.Run(0.5f);
        // Picking index 2 plays a sound and shows the circle at (0, -400); after 1.1 s currentLv
        // is saved as 3 and LoadingPage opens with "level" as its target.
        map.uiController.OnClickLevel(2);

        Assert.True(Game.Playing("magic"));
        Assert.True(map.uiController.circle.gameObject.activeSelf);
        Assert.True(new Vector3(0, -400, 0) == map.uiController.circle.localPosition);
        Host.Run(1.1f);
        Assert.Equal(3, PlayerPrefs.GetInt("currentLv", 0));
        Assert.Equal("level", UnlockManager.loadingScenes);
        Assert.Equal("LoadingPage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HomeGoesThroughTheLoadingPage()
    {
        Game.Reset();
        MapPageManager map = Game.Map();
        Host.Run(0.5f);
        Assert.True(Host.Click(map.uiController.btnHome.gameObject));
        Host.Step();

        Assert.Equal("HomePage", UnlockManager.loadingScenes);
        Assert.Equal("LoadingPage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoreSellsTheFullVersionOnlyOncePaid()
    {
        Game.Reset();
        MapPageManager map = Game.Map();
        Host.Run(0.5f);
        // The first click unlocks nothing; once the purchase is marked paid, a click unlocks both
        // the full levels and the full decoration.
        Assert.True(Host.Click(map.uiController.btnStore.gameObject));
        Assert.False(UnlockManager.instance.IsUnlocked(IapPopUp.IapShopType.Full_Level));

        PluginManager.Instance.MarkPaid(UnlockManager.full_version);
        Assert.True(Host.Click(map.uiController.btnStore.gameObject));
        Assert.True(UnlockManager.instance.IsUnlocked(IapPopUp.IapShopType.Full_Level));
        Assert.True(UnlockManager.instance.IsUnlocked(IapPopUp.IapShopType.Full_Decora));
    }

    [Theory]
    [InlineData(0, false, false)]
    [InlineData(3, false, true)]
    [InlineData(4, false, false)]
    [InlineData(6, true, false)]
    public void RateUsPromptsEveryThirdVisitUntilRated(int visits, bool rated, bool prompt)
    {
        Game.Reset();
        // Of these cases only 3 visits prompts; 0 and 4 do not, and a saved rating stops it at 6,
        // while every case adds one to the visit count.
        UnlockManager.rateUsNum = visits;
        if (rated)
            UnlockManager.instance.SaveRateused();
        Game.Map();
        Host.Run(0.5f);

        Assert.Equal(prompt, Game.canvas.GetComponentInChildren<RateUsPopUp>() != null);
        Assert.Equal(visits + 1, UnlockManager.rateUsNum);
    }

    [Fact]
    public void MapAsksForNoAdOnTheFirstVisitOnly()
    {
        Game.Reset();
        Game.Map();
        Host.Run(0.5f);
        Game.Map();
        Host.Run(0.5f);

        // Two visits log the map entry first with false, then with true, and leave the music
        // volume at 0.5.
        Assert.Equal(new[] { ("salon2.0_map", false), ("salon2.0_map", true) }, ModuleManager.Instance.entered);
        Assert.Equal(0.5f, AudioManager.Instance.bgMusicVolume);
    }
}
