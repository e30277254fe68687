using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fresh game for each test: the engine reset, the game's statics back to their start, the
/// shared prefabs registered and the canvas a scene gives.
/// </summary>
static class Game
{
    public static Transform canvas;

    public static void Reset()
    {
        Host.Reset();
        UnlockManager.full_version = "full";
        UnlockManager.all_content = "content";
        UnlockManager.all_level = "level";
        UnlockManager.no_ads = "ads";
        UnlockManager.currentLv = 1;
        UnlockManager.loadingScenes = null;
        UnlockManager.returnMap = false;
        UnlockManager.rateUsNum = 0;
        UnlockManager.instance.Init();
        BasePageManager.sharedData.Clear();
        ((IList)typeof(BlockLayer).GetField("blocks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Host.RegisterPrefab("BlockLayer2", () => Host.Build<BlockLayer>().gameObject);
        Host.RegisterPrefab("Loading2", () => Host.Build<Loading2>().gameObject);
        Host.RegisterPrefab("Loading3", () => Host.Build<Loading3>().gameObject);
        Host.RegisterPrefab("RateUsPopUp", () => Host.Build<RateUsPopUp>().gameObject);
        Host.RegisterPrefab("ConfirmPopUp", () => Host.Build<ConfirmPopUpController>().gameObject);
        Host.RegisterPrefab("MiniIapPopup", () => Host.Build<IapPopUp>().gameObject);
        canvas = new GameObject("Canvas") { tag = "Canvas" }.transform;
        new GameObject("Middle_Anchor").transform.SetParent(canvas);
        new GameObject("Middle_Anchor2").transform.SetParent(canvas);
    }

    public static BasePageManager.Asset Sprite(string path)
    {
        return new BasePageManager.Asset { path = path, type = BasePageManager.AssetType.Sprite };
    }

    /// <summary>Whether a clip of that name is playing through the AudioManager.</summary>
    public static bool Playing(string clip)
    {
        return AudioManager.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    public static bool Entered(string module, bool showAd)
    {
        return ModuleManager.Instance.entered.Contains((module, showAd));
    }

    public static Button AddButton(Component c)
    {
        return c.gameObject.AddComponent<Button>();
    }

    /// <summary>A child named name under parent, as the layout places one.</summary>
    public static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>The map scene: six levels in a list, each with its tick.</summary>
    public static MapPageManager Map()
    {
        return Host.Build<MapPageManager>(page =>
        {
            page.preLoadTextures = new[] { Sprite("bg/mapbg.png"), Sprite("bg/listbg.png") };
            MapUIController ui = page.uiController;
            ui.lv = new Image[6];
            ui.yes = new RectTransform[6];
            for (int i = 0; i < 6; i++)
            {
                Transform item = Child<RectTransform>(ui, "item" + i);
                item.localPosition = new Vector3(0, -200 * i, 0);
                ui.lv[i] = Child<Image>(item, "lv");
                AddButton(ui.lv[i]);
                ui.yes[i] = Child<RectTransform>(item, "yes");
                ui.yes[i].gameObject.SetActive(false);
            }
            ui.circle.gameObject.SetActive(false);
        });
    }
}
