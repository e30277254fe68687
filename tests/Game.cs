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
        Host.RegisterPrefab("RateUsPopUp", () => Host.Build<RateUsPopUp>(r => r.preLoadTextures = new[] { "RateBg", "BtnRate", "BtnNotNow", "BtnWhy", "RateText1", "RateText2" }.Select(n => Sprite("comm/rate/" + n + ".png")).ToArray()).gameObject);
        Host.RegisterPrefab("ConfirmPopUp", () => Host.Build<ConfirmPopUpController>().gameObject);
        Host.RegisterPrefab("MiniIapPopup", () => Host.Build<IapPopUp>().gameObject);
        Host.RegisterPrefab("Phone", () => Host.Build<PhoneController>(Phone).gameObject);
        canvas = new GameObject("Canvas") { tag = "Canvas" }.transform;
        new GameObject("Middle_Anchor").transform.SetParent(canvas);
        new GameObject("Middle_Anchor2").transform.SetParent(canvas);
    }

    /// <summary>Input blockers up now.</summary>
    public static int Blocks => ((IList)typeof(BlockLayer).GetField("blocks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;

    /// <summary>Makes the object a draggable tool, its drag off until the level turns it on.</summary>
    public static CollisionTriggerTool Tool(Component c, Transform dragTarget = null)
    {
        UGUIDrag drag = c.gameObject.AddComponent<UGUIDrag>();
        drag.enabled = false;
        if (dragTarget != null)
            drag.dragTarget = dragTarget;
        CollisionTriggerTool tool = c.gameObject.AddComponent<CollisionTriggerTool>();
        tool.drager = drag;
        tool.trigger = c.gameObject.AddComponent<BoxCollider2D>();
        tool.trigger.size = new Vector2(50, 50);
        Child<RectTransform>(c, "Arrow").gameObject.SetActive(false);
        return tool;
    }

    /// <summary>The phone popup: the phone is dragged onto its target 300 to the right.</summary>
    static void Phone(PhoneController p)
    {
        p.preLoadTextures = new[] { Sprite("bg/phonebg.png"), Sprite("bg/facetimeframe.png") };
        foreach (string name in new[] { "aaron", "delia", "phoebe", "lisa" })
            Child<RectTransform>(p.phoneto, name);
        Child<RectTransform>(p.phone, "Image");
        Child<RectTransform>(p.phone, "Image1");
        p.phoneto.localPosition = new Vector3(300, 0, 0);
        CollisionTriggerTool tool = Tool(p.phone);
        tool.targets = new Collider2D[] { p.phoneto.gameObject.AddComponent<BoxCollider2D>() };
        tool.targets[0].GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
        tool.onHover.AddListener(p.OnHoverTool1);
    }

    /// <summary>Answers the phone as a player does: dragging it onto its target.</summary>
    public static void AnswerPhone()
    {
        PhoneController phone = canvas.GetComponentInChildren<PhoneController>();
        Host.BeginDrag(phone.phone.gameObject, Vector2.zero);
        for (int x = 50; x <= 300; x += 50)
            Host.DragTo(new Vector2(x, 0));
        Host.EndDrag();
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
    public static MapPageManager Map(string unlockId = "")
    {
        return Host.Build<MapPageManager>(page =>
        {
            page.unlockId = unlockId;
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
            AddButton(ui.btnHome).onClick.AddListener(page.OnClickHome);
            AddButton(ui.btnStore).onClick.AddListener(page.OnClickStore);
        });
    }
}

/// <summary>A test fails when the game logged an error, as Unity's console would show it.</summary>
public abstract class GameTest : System.IDisposable
{
    public void Dispose()
    {
        Xunit.Assert.Empty(Host.Errors);
    }
}
