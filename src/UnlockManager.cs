using System;
using UnityEngine;

/// <summary>
/// The player's progress and purchases, kept in PlayerPrefs, and the store's product ids.
/// </summary>
public class UnlockManager
{
    public static UnlockManager instance = new UnlockManager();

    public static string full_version = string.Empty;
    public static string all_content = string.Empty;
    public static string all_level = string.Empty;
    public static string no_ads = string.Empty;

    /// <summary>
    /// The scene the loading page goes to; "level" picks the chapter of currentLv.
    /// </summary>
    public static string loadingScenes;
    /// <summary>
    /// 1-based map level being played.
    /// </summary>
    public static int currentLv = 1;
    public static bool returnMap;
    public static int rateUsNum;
    public static int chainIndex = 1;
    public static int gemIndex = 1;

    public void Init()
    {
        PluginManager.Instance.InitIap(full_version, all_content, all_level, no_ads);
        currentLv = PlayerPrefs.GetInt("currentLv", 1);
    }

    /// <summary>
    /// Whether what the shop type sells, or the full version, is owned.
    /// </summary>
    public bool IsUnlocked(IapPopUp.IapShopType type)
    {
        string product = type == IapPopUp.IapShopType.Full_Decora ? all_content : all_level;
        return IsOwned(product) || IsOwned(full_version);
    }

    bool IsOwned(string product)
    {
        return !string.IsNullOrEmpty(product) && PlayerPrefs.GetInt("iap_" + product, 0) == 1;
    }

    public bool GetUnlockAllContent()
    {
        bool unlocked = IsUnlocked(IapPopUp.IapShopType.Full_Decora);
        if (unlocked)
            Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
        return unlocked;
    }

    /// <summary>
    /// Buys the product in the store; a paid product is recorded and unlocks what it sells.
    /// </summary>
    public void Buy(string product, Action<bool> onResult = null)
    {
        PluginManager.Instance.Purchase(product, paid =>
        {
            if (paid)
            {
                PlayerPrefs.SetInt("iap_" + product, 1);
                PlayerPrefs.Save();
                if (product == all_content || product == full_version)
                    Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
                if (product == all_level || product == full_version)
                    Messenger.Broadcast(GameManager.EVENT_UNLOCK_LEVEL);
            }
            if (onResult != null)
                onResult(paid);
        });
    }

    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockedMap", 1);
    }

    public void SetMapLevel(int level)
    {
        SaveInt("UnlockedMap", level);
    }

    public void SaveCurrentlv()
    {
        SaveInt("currentLv", currentLv);
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("LvCompleteCount", 0);
    }

    public void SaveLvCompleteCount()
    {
        SaveInt("LvCompleteCount", GetLvCompleteCount() + 1);
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("Rateused", 0) == 1;
    }

    public void SaveRateused()
    {
        SaveInt("Rateused", 1);
    }

    /// <summary>
    /// Records a reward as unlocked.
    /// </summary>
    public void SaveById(string id)
    {
        SaveInt(id, 1);
    }

    public void SaveMapSceneUnlocked(string id)
    {
        SaveInt("scene_" + id, 1);
    }

    /// <summary>
    /// A scene is open once unlocked by itself, with all levels or with the full version.
    /// </summary>
    public bool IsMapSceneUnlocked(string id)
    {
        return PlayerPrefs.GetInt("scene_" + id, 0) == 1 || IsUnlocked(IapPopUp.IapShopType.Full_Level);
    }

    void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
