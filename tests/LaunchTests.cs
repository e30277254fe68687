/*
 * Runs the launch page on simulated platforms. It checks that the page restores the saved mute
 * setting, sets the music volume, passes the store the product ids for that platform, and loads
 * the home page after five seconds. StartLaunch records each loaded scene's name in static fields
 * and builds a home page for that scene through HomeTests.Home. This state, like the engine's, is
 * shared between tests, so the assembly attribute runs them one at a time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests : GameTest
{
    static string s_loaded;
    static HomePageManager s_home;

    static LaunchPageManager StartLaunch()
    {
        s_loaded = null;
        // On every scene load the handler records the scene name and builds a home page, so the
        // test can check that page's background.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            s_loaded = scene.name;
            s_home = HomeTests.Home();
        };
        return Host.Build<LaunchPageManager>(launch =>
        {
            launch.bgVolume = 0.8f;
            // The spaces around this id are part of the input. The store test expects ios.full, so
            // the page trims them.
            launch.ios_full_version = " ios.full ";
            launch.ios_all_content = "ios.content";
            launch.ios_all_level = "ios.level";
            launch.ios_no_ads = "ios.ads";
            launch.gp_full_version = "gp.full";
            launch.gp_all_content = "gp.content";
            launch.gp_all_level = "gp.level";
            launch.gp_no_ads = "gp.ads";
            launch.amazon_full_version = "amazon.full";
            launch.amazon_all_content = "amazon.content";
            launch.amazon_all_level = "amazon.level";
            launch.amazon_no_ads = "amazon.ads";
        });
    }

    /// <summary>
    /// A saved 0 restores a muted listener at volume 0. With nothing saved, on Android the listener
    /// ends at 1. In both cases the 0.5 set before launch is replaced.
    /// </summary>
    [Theory]
    [InlineData(0, 0f, RuntimePlatform.LinuxPlayer)]
    [InlineData(null, 1f, RuntimePlatform.Android)]
    public void RestoresTheMuteSettingThenOpensHomeAfterFiveSeconds(int? saved, float volume, RuntimePlatform platform)
    {
        Host.Reset();
        Host.SetPlatform(platform);
        if (saved.HasValue)
            PlayerPrefs.SetInt("audio", saved.Value);
        AudioListener.volume = 0.5f;
        StartLaunch();

        Host.Run(0.5f);
        Assert.Equal(volume, AudioListener.volume);
        Assert.Equal(0.8f, AudioManager.Instance.bgMusicVolume);
        // At 4.9 s no scene has loaded yet, and by 5.1 s HomePage has.
        Host.Run(4.4f);
        Assert.Null(s_loaded);
        Host.Run(0.2f);
        Assert.Equal("HomePage", s_loaded);
        Host.Run(0.3f);
        Assert.Same(BasePageManager.loadedSprite["bg/homebg.jpg"], s_home.bg.sprite);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, 0, "ios")]
    [InlineData(RuntimePlatform.Android, 32, "gp")]
    [InlineData(RuntimePlatform.Android, 7, "amazon")]
    public void InitialisesTheStoreWithThePlatformsIds(RuntimePlatform platform, int platformCode, string store)
    {
        Host.Reset();
        Host.SetPlatform(platform);
        // The platform code read from the Android-side static decides which ids are used in these
        // cases: 32 gives the gp ids and 7 gives the amazon ids.
        Host.SetAndroidStatic("com.plugins.iap.IapManager", "platformCode", platformCode);
        StartLaunch();

        Host.Step();
        Assert.Equal(new[] { store + ".full", store + ".content", store + ".level", store + ".ads" }, PluginManager.Instance.storeProducts);
    }
}
