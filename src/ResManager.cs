using UnityEngine;

/// <summary>
/// Where the game's files are read from.
/// </summary>
public class ResManager
{
    /// <summary>
    /// The StreamingAssets folder as a URL; on Android the path already is one.
    /// </summary>
    public static string streamingAssetPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
                return Application.streamingAssetsPath + "/";
            return "file://" + Application.streamingAssetsPath + "/";
        }
    }
}
