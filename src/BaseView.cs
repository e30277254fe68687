/*
 * Preloads a configured list of textures and sprites into two dictionaries keyed by path, taken
 * either from Resources or from URLs built on ResManager.streamingAssetPath, and raises
 * OnPreloaded once every entry has been handled. StartPreLoad starts one LoadAsset coroutine per
 * entry, all running at once. Each coroutine bumps a shared counter, and the one that brings it to
 * the total waits 0.1 s and then calls PreLoadComplete. Subclasses read the dictionaries by path
 * and can use LoadSpriteAndReplace and LoadTexture for one-off loads. OnDestroy destroys the
 * loaded objects and empties both dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseView : MonoBehaviour
{
    /// <summary>
    /// Each entry gives a folder, type and path; a null or empty array makes StartPreLoad complete
    /// at once.
    /// </summary>
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;

    /// <summary>
    /// 加载索引
    /// </summary>
    int m_loadIndex = 0;
    /// <summary>
    /// 加载目标
    /// </summary>
    int m_loadTotal = 0;
    /// <summary>
    /// 是否已经预加载
    /// </summary>
    bool m_IsPreLoaded = false;

    /// <summary>
    /// Single sprites are keyed by asset.path; sprites from a Sprites sheet are keyed by asset.path
    /// + "/" + sprite name, for example "ui/icons" plus "star" gives "ui/icons/star".
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by asset.path. For a Sprites sheet this holds the first sprite's texture, or null when
    /// nothing was found, and the key also marks the sheet as already loaded.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    public event Action OnPreloaded;

    public bool isPreloaded {
        get {
            return m_IsPreLoaded;
        }
    }

    /// <summary>
    /// 开始预加载
    /// </summary>
    public virtual void StartPreLoad()
    {
        // With no entries, completion is raised synchronously, so a handler added after this call
        // misses the event and should check isPreloaded instead.
        if(preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            for (int i = 0; i < preLoadTextures.Length; i++)
            {
                // Completion order does not matter because every coroutine only increments the
                // shared count.
                StartCoroutine(LoadAsset(preLoadTextures[i]));
            }
        }
        else
            PreLoadComplete();
    }

    /// <summary>
    /// An entry whose key is already present is not loaded again but is still counted, so duplicate
    /// entries do not keep completion from firing.
    /// </summary>
    IEnumerator LoadAsset (BasePageManager.Asset asset)
    {
        if(asset.folder == BasePageManager.AssetPath.Resources)
        {
            // resources资源
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprites:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        // LoadAll is synchronous, so a Sprites entry finishes without yielding.
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        }
                        loadedTexture2D[asset.path] = sprites.Length > 0 ? sprites[0].texture : null;
                    }
                    break;
            }
            m_loadIndex += 1;
        }
        else
        {

            bool needsLoad = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                {
                    needsLoad = false;
                }
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path))
                {
                    needsLoad = false;
                }
            }

            if(needsLoad)
            {
                WWW www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                // On a request error the message is printed and nothing is stored, but the counter
                // is still incremented below, so preloading still completes.
                if (www.error == null || www.error.Length == 0)
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite:
                            Texture2D tex = null;
                            if(asset.readable)
                            {
                                tex = www.texture;
                            }
                            else
                            {
                                tex = www.textureNonReadable;
                            }
                            // Repeat wrap is used only when the asset asks for it; every other
                            // value maps to Clamp.
                            tex.wrapMode = (asset.warpMode == BasePageManager.TextureWapMode.Repeat) ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
                            tex.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = tex;
                            if(asset.type == BasePageManager.AssetType.Sprite)
                            {
                                // The sprite spans the whole texture at 100 pixels per unit with
                                // no extrusion. The same texture also stays in loadedTexture2D
                                // under the same path.
                                loadedSprite[asset.path] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                            }
                            break;
                    }
                }
                else
                    print(www.error);
                www.Dispose();
            }
            m_loadIndex += 1;
        }
        // Only the coroutine whose increment reaches m_loadTotal raises completion. With 3
        // entries, the third to finish sees 3 == 3.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Overrides should call the base method so that isPreloaded becomes true and subscribers are
    /// notified.
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        m_IsPreLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }

    protected virtual void OnDestroy()
    {
        foreach (Sprite sp in loadedSprite.Values)
        {
			if (sp != null) 
			{
				// Only sprites covering their entire texture are destroyed. Sheet sprites cover a
				// sub-rect and are skipped; their shared texture is destroyed through
				// loadedTexture2D.
				if (sp.textureRect.width == sp.texture.width && sp.textureRect.height == sp.texture.height)
					GameObject.DestroyImmediate (sp);
			}
        }

        foreach (Texture2D tex in loadedTexture2D.Values)
        {
			if (tex != null)
				GameObject.DestroyImmediate (tex);
        }
		// Emptying both dictionaries leaves no references to the destroyed objects.
		loadedSprite.Clear ();
		loadedTexture2D.Clear ();
    }

    /// <summary>
    /// Loads an image from streaming assets into sr. An old sprite that is not atlas-packed is
    /// destroyed together with its texture; a packed one is only detached. The old sprite is
    /// removed before the error check, so after a failed request sr is left without a sprite and
    /// the callback receives null.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url , SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if(www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    // Centre pivot, 100 pixels per unit. The texture is named after the url so the
                    // callback's receiver can tell which image arrived.
                    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
                }
                texture.name = url;
                if(callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Same download without a renderer: the callback gets a Clamp-wrapped, non-readable texture,
    /// or null on error.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.name = url;
                if (callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }
        www.Dispose();
    }
}
