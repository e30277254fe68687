using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every page: on Start it preloads the page's assets, then runs Init and, once the
/// loading screen that brought the page in is gone, OnLoadingRemoved.
/// </summary>
public class BasePageManager : BaseView
{
    public enum AssetPath
    {
        StreamingAssets,
        Resources
    }

    public enum AssetType
    {
        Texture2D,
        Sprite,
        Sprites
    }

    public enum TextureWapMode
    {
        Clamp,
        Repeat
    }

    /// <summary>
    /// 预加载的资源
    /// </summary>
    [Serializable]
    public class Asset
    {
        public AssetPath folder;
        public AssetType type;
        public string path;
        public bool readable;
        public TextureWapMode warpMode;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }

    /// <summary>
    /// Values handed from one page to another.
    /// </summary>
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    /// <summary>
    /// The current page's own dictionaries, so other views can read what the page preloaded.
    /// </summary>
    public static new Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public static new Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    protected virtual void Start()
    {
        loadedSprite = base.loadedSprite;
        loadedTexture2D = base.loadedTexture2D;
        OnPreloaded += OnPagePreloaded;
        StartPreLoad();
    }

    void OnPagePreloaded()
    {
        Init();
        if (Loading2.Instance != null)
            Loading2.Instance.OnRemoved += OnLoadingRemoved;
        else if (Loading3.Instance != null)
            Loading3.Instance.OnRemoved += OnLoadingRemoved;
        else
            OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }
}
