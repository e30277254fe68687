// The host's part of starting the game: it builds the launch scene and, when the game loads
// it, the home scene, runs the frame loop and prints what a player would notice.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Host.Reset();
        // Stays null until the HomePage scene loads; the wait below checks it through the lambda's
        // capture.
        HomePageManager home = null;
        // Subscribed before anything is built, so whichever frame loads the home scene, this
        // handler sees it.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine($"[{Time.time:0.0}s] Scene {scene.name} is showing.");
            // Only the home scene builds a page; every other scene is just reported.
            if (scene.name == "HomePage")
                home = BuildHome();
        };
        Host.Build<LaunchPageManager>(launch => launch.bgVolume = 0.8f);
        Console.WriteLine("[0.0s] The launch screen is showing.");

        // Runs frames until the home page exists and reports its preload finished, with 10 as the
        // limit passed to RunUntil.
        Host.RunUntil(() => home != null && home.isPreloaded, 10f);
        Button play = home.btnPlay.GetComponent<Button>();
        // A reverse lookup over loadedSprite. When no entry holds the background sprite,
        // FirstOrDefault yields a default pair whose Key is null, and the result prints as "none".
        string bg = BasePageManager.loadedSprite.FirstOrDefault(p => p.Value == home.bg.sprite).Key ?? "none";
        Console.WriteLine($"[{Time.time:0.0}s] Background: {bg}; play button hidden, clickable: {play.enabled}.");

        // Waits for the play button's Button component to become enabled.
        Host.RunUntil(() => play.enabled, 10f);
        Console.WriteLine($"[{Time.time:0.0}s] Music playing: {Playing()}.");
        Console.WriteLine($"[{Time.time:0.0}s] Play button at full size ({home.btnPlay.transform.localScale.x:0.00}), clickable: {play.enabled}.");

        Host.Run(2f);
        Console.WriteLine($"[{Time.time:0.0}s] Music playing: {Playing()}.");
        Console.WriteLine($"[{Time.time:0.0}s] The home page is up.");
    }

    static string Playing()
    {
        // Playing lists only the AudioManager's sources that are playing and have a clip; if none
        // do, the result is an empty string.
        var clips = AudioManager.Instance.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip != null);
        return string.Join(", ", clips.Select(s => s.clip.name + (s.loop ? " (looping)" : "")));
    }

    /// <summary>The home scene as the editor lays it out.</summary>
    static HomePageManager BuildHome()
    {
        // Sets the preload list to a single sprite. It also gives the play button the Button
        // component that Main reads, and a Particle2DUGUI child.
        return Host.Build<HomePageManager>(page =>
        {
            page.preLoadTextures = new[] { new BasePageManager.Asset { path = "bg/homebg.jpg", type = BasePageManager.AssetType.Sprite } };
            page.btnPlay.gameObject.AddComponent<Button>();
            new GameObject("particles").AddComponent<Particle2DUGUI>().transform.SetParent(page.btnPlay.transform);
        });
    }
}
