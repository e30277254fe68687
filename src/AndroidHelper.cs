using UnityEngine;

/// <summary>
/// Reaches the game's Android plugins.
/// </summary>
public class AndroidHelper
{
    public static AndroidJavaClass getIapManagerAndroidObject()
    {
        return new AndroidJavaClass("com.plugins.iap.IapManager");
    }
}
