// Stand-in for the phone's native plugin bridge (store, ads, share, rating, dialogs). The store
// answers unpaid: only a test's own MarkPaid call marks a product paid. The rewarded video
// plays at once, as a watched ad. Rating and dialogs are recorded; images are saved to files.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PluginManager
{
    static PluginManager s_instance;

    public static PluginManager Instance => s_instance ?? (s_instance = new PluginManager());

    readonly HashSet<string> m_paid = new HashSet<string>();
    string m_noAds;

    /// <summary>True while a purchase is going on in the store.</summary>
    public bool isIap;

    /// <summary>What the device answers when the game asks for the photo permission.</summary>
    public bool permissionGranted = true;

    public InternalSDK internalSDk { get; } = new InternalSDK();

    public SharePlugin sharePlugin { get; } = new SharePlugin();

    public Action<bool> OnPermissionAction;

    public event Action OnImageSaveFailed;

    public event Action OnImageSaveSuccessed;

    /// <summary>The product ids the store was initialised with.</summary>
    public List<string> storeProducts { get; } = new List<string>();

    public bool IsAdRemovedByIAP => m_noAds != null && m_paid.Contains(m_noAds);

    public void InitIap(string fullVersion, string allContent, string allLevel, string noAds)
    {
        storeProducts.Clear();
        storeProducts.AddRange(new[] { fullVersion, allContent, allLevel, noAds });
        m_noAds = noAds;
    }

    /// <summary>Answers whether the product is paid; the stand-in takes no payment.</summary>
    public void Purchase(string productId, Action<bool> onResult)
    {
        onResult?.Invoke(m_paid.Contains(productId));
    }

    /// <summary>For tests only: the store now reports the product as paid.</summary>
    public void MarkPaid(string productId)
    {
        m_paid.Add(productId);
    }

    public void ShowRewardedVideo(Action<bool> onClosed)
    {
        onClosed?.Invoke(true);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void RequestPermission()
    {
        OnPermissionAction?.Invoke(permissionGranted);
    }

    internal void ReportImageSaved(bool saved)
    {
        if (saved)
            OnImageSaveSuccessed?.Invoke();
        else
            OnImageSaveFailed?.Invoke();
    }

    internal static void Reset()
    {
        s_instance = null;
    }

    public class InternalSDK
    {
        public int rateUsCount { get; private set; }

        public List<string> alerts { get; } = new List<string>();

        /// <summary>Opens the store's rating page.</summary>
        public void rateUs()
        {
            rateUsCount++;
        }

        public void popAlertDialog(string text)
        {
            alerts.Add(text);
        }
    }

    public class SharePlugin
    {
        /// <summary>Saves the PNG to the photo folder (under persistentDataPath) and reports it.</summary>
        public void SaveImage(string title, byte[] bytes, int length)
        {
            bool saved = bytes != null;
            if (saved)
            {
                string dir = Path.Combine(Application.persistentDataPath, "Photos");
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, title + ".png"), bytes[..length]);
            }
            Instance.ReportImageSaved(saved);
        }
    }
}
