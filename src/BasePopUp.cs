/*
 * Shows a modal popup with an entrance animation, preloads the assets it needs, then plays an exit
 * animation and frees those assets when it is destroyed. Start hides the container and fades in
 * the mask, waits for an optional view to report it is preloaded, and then calls StartPreLoad.
 * StartPreLoad runs one LoadAsset coroutine per asset into the shared loadedSprite and
 * loadedTexture2D dictionaries. The last LoadAsset to finish starts PreLoadComplete, which calls
 * OnStart, animates the container in, re-enables input and calls OnShow. Close runs the reverse
 * animation under a BlockLayer and destroys the object, and OnDestroy then destroys the stored
 * assets and removes the message listeners added at the end of Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BasePopUp : MonoBehaviour
{
    /// <summary>
    /// What animation style will be used
    /// Could show a popup with top to center
    /// or with only scaling animation
    /// </summary>
    public enum AnimType
    {
        /// <summary>
        /// Slides the container down from an anchored y of 1200 to 0; _Close slides it back up to
        /// 1200.
        /// </summary>
        TopToCenter,
        /// <summary>
        /// Grows the container from zero scale, moving it out from scaleCenter as well when one is
        /// set.
        /// </summary>
        Scale
    }
    /// <summary>
    /// 暂时做成可以从一个中心点缩放出来
    /// </summary>
    [HideInInspector]
    public Transform scaleCenter;

    /// <summary>
    /// The type of the animation.
    /// </summary>
    public AnimType animType = AnimType.Scale;

    #region 预加载相关
    [Header("预加载的资源")]
    public BaseView checkViewLoaded;
    /// <summary>
    /// Loaded by StartPreLoad before the popup animates in, so the show animation waits for every
    /// entry here.
    /// </summary>
    public BasePageManager.Asset[] preLoadTextures;

    /// <summary>
    /// The load index.
    /// </summary>
    private int m_loadIndex = 0;

    /// <summary>
    /// The load total.
    /// </summary>
    private int m_loadTotal = 0;

    /// <summary>
    /// The loaded sprite.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Holds textures loaded from streaming assets, including those behind Sprite entries, plus
    /// sprite-sheet textures stored under the bare sheet path; OnDestroy destroys every non-null
    /// value.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    #endregion

    /// <summary>
    /// The mask.
    /// </summary>
    public Graphic mask;

    /// <summary>
    /// The container.
    /// </summary>
    public RectTransform container;

    /// <summary>
    /// 播动画时需要禁用的交互UI的组件
    /// </summary>
    public Graphic[] animDisables;

    /// <summary>
    /// The on start event.
    /// </summary>
    public UnityEvent onStartEvent;

    /// <summary>
    /// The on show event.
    /// </summary>
    public UnityEvent onShowEvent;

    /// <summary>
    /// The on close event.
    /// </summary>
    public UnityEvent onCloseEvent;

    /// <summary>
    /// The m container position.
    /// </summary>
    private Vector3 m_ContainerPos;

    /// <summary>
    /// Unity runs this as a coroutine, so the popup's opening spans several frames: about 0.4s of
    /// mask fade, then a 0.1s or 0.4s pause, then any wait for checkViewLoaded, and only then the
    /// asset preload.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        // Captured before the container is hidden, so it is the resting world position that
        // PreLoadComplete moves back to when a scaleCenter is set.
        m_ContainerPos = container.position;
        foreach (Graphic g in animDisables)
            if (g != null) g.raycastTarget = false;
        // The mask starts fully transparent so the fade below runs from alpha 0 to 0.5.
        mask.color = new Color(0, 0, 0, 0);
        if (animType == AnimType.TopToCenter)
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
        else
            container.localScale = Vector3.zero;
        yield return mask.DOFade(0.5f, 0.4f).WaitForCompletion();
        if (animType == AnimType.TopToCenter)
            yield return new WaitForSeconds(0.1f);
        else
			yield return new WaitForSeconds(0.4f);

        if (checkViewLoaded != null)
        {
            // Polls once per frame; if isPreloaded never becomes true, the preload and the show
            // animation never start.
            while (!checkViewLoaded.isPreloaded)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        StartPreLoad();
        // The listeners are added only after the preload has begun, and OnDestroy removes the same
        // two.
        Messenger.AddListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
    }

     
    /// <summary>
    /// Empty hooks for subclasses, called through the message subscriptions made at the end of
    /// Start.
    /// </summary>
    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    /// <summary>
    /// 一个popup需要把下面的icon显示为锁着的已经消失掉的状态
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        // A null or destroyed transform does nothing; passing true to GetComponentsInChildren
        // includes inactive children.
        if (icons)
            foreach (ToolIconButton ib in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                ib.Unlock(false);
            }
    }

    /// <summary>
    /// Starts the pre load.
    /// </summary>
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            // Each asset counts once toward the total, even when it is a duplicate or fails to
            // load, because every LoadAsset call increments m_loadIndex.
            m_loadTotal = preLoadTextures.Length;
            foreach (BasePageManager.Asset asset in preLoadTextures)
            {
                StartCoroutine(LoadAsset(asset));
            }
        }
        else
        {
            // With no assets to load, the show sequence starts at once.
            StartCoroutine(PreLoadComplete());
        }
    }

    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        // Assets under Resources are keyed by their resource path; other assets are read from
        // ResManager.streamingAssetPath plus the same path, which is still used as the key.
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        // After the yield the request has completed, so a missing resource stores
                        // null under the path rather than skipping it.
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                        }
                    }
                    break;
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
                case BasePageManager.AssetType.Sprites:
                    // Sheets are keyed as path + "/" + sprite name. For example, a sheet
                    // "UI/icons" holding "star" is stored as "UI/icons/star". The sheet texture is
                    // stored under the bare path and marks the sheet as loaded. A folder with no
                    // sprites is marked with no texture.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        // LoadAll is synchronous, so this case finishes without yielding.
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        }
                        loadedTexture2D[asset.path] = sprites.Length > 0 ? sprites[0].texture : null;
                    }
                    break;
            }
            m_loadIndex++;
        }
        else{
            // Only Texture2D and Sprite entries are checked against the cache here; any other type
            // always reaches the download below.
            bool needsLoad = true;
            if(asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                    needsLoad = false;
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path))
                    needsLoad = false;
            }
            if (needsLoad)
            {
                string path = ResManager.streamingAssetPath + asset.path;
                WWW www = new WWW(path);
                yield return www;
                if (www.error == null || www.error.Length == 0)
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprite:
                            Texture2D tex = null;
                            // A readable texture keeps a CPU-side copy of its pixels; the
                            // non-readable one does not.
                            if (asset.readable)
                            {
                                tex = www.texture;
                            }
                            else
                            {
                                tex = www.textureNonReadable;
                            }
                            tex.wrapMode = asset.warpMode == BasePageManager.TextureWapMode.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = tex;
                            if (asset.type == BasePageManager.AssetType.Sprite)
                            {
                                // The sprite covers the whole texture at 100 pixels per unit, with
                                // no extrusion, so OnDestroy later treats it as a full-texture
                                // sprite.
                                loadedSprite[asset.path] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100f, 0, asset.meshType);
                            }
                            break;
                    }
                }
                else
                {
                    // A failed download is only logged, and the asset still counts toward
                    // m_loadTotal so the popup can still open.
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }
        // The coroutines share one counter on Unity's main thread, so only the one whose increment
        // makes the index equal the total starts PreLoadComplete. For example, with 3 assets, the
        // third to finish sees 3 == 3.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(PreLoadComplete());
        }
        else
            yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    IEnumerator PreLoadComplete()
    {
        // OnStart runs before the entrance animation, so content set up by subclasses or listeners
        // is already in place when the popup becomes visible.
        OnStart();
        yield return new WaitForSeconds(0.05f);

        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1, 0);
        if (animType == AnimType.TopToCenter)
            yield return container.DOAnchorPosY(0, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        else
        {
            if (scaleCenter)
            {
                // The container jumps to scaleCenter and moves back to its captured position while
                // it scales, so it appears to grow out of that point; the move is not awaited, but
                // it has the same 0.8s duration as the scale.
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(1, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        // Input comes back only once the entrance animation has finished.
        foreach (Graphic g in animDisables)
            if (g != null) g.raycastTarget = true;
        OnShow();
    }

    /// <summary>
    /// Downloads an image from streaming assets and swaps it into the renderer. The callback
    /// receives the new texture, or null if the download failed.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // An unpacked sprite with a texture is assumed to own that texture, so both are
                // destroyed; a packed sprite shares its texture and is only cleared.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture != null)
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
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
                // The texture is named after its url so it can be identified later.
                tex.name = url;
                if (callBack != null)
                    callBack.Invoke(tex);
            }
            else
            {
                   
                if (callBack != null)
                    callBack.Invoke(null);
            }
        }
        www.Dispose();
    }
    /// <summary>
    /// Same flow as the SpriteRenderer overload, except that the Image is also resized to the
    /// texture's pixel size.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image image, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (image)
            {
                if (image.sprite && !image.sprite.packed && image.sprite.texture != null)
                {
                    DestroyImmediate(image.sprite.texture, false);
                    DestroyImmediate(image.sprite, false);
                }
                else
                {
                    image.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (image)
                {
                    image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
                    image.SetNativeSize();
                }
                tex.name = url;
                if (callBack != null)
                    callBack.Invoke(tex);
            }
            else
            {
                callBack?.Invoke(null);
            }
        }
        www.Dispose();
    }
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage rawImage, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // Whatever texture the RawImage holds is destroyed before the download result is
            // applied, even if the download then fails.
            if (rawImage && rawImage.texture)
                DestroyImmediate(rawImage.texture, false);
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (rawImage)
                    rawImage.texture = tex;
                tex.name = url;
                callBack?.Invoke(tex);
            }
            else
            {
                callBack?.Invoke(null);
            }
        }
        www.Dispose();
    }
    /// <summary>
    /// Returns the loaded texture only through the callback, with no component to attach it to, so
    /// the caller becomes responsible for destroying it.
    /// </summary>
    protected IEnumerator LoadTexture(string url,System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                tex.name = url;
                callBack?.Invoke(tex);
            }
            else
            {
                callBack?.Invoke(null);
            }
        }
        www.Dispose();
    }
    protected virtual void OnStart()
    {
        onStartEvent.Invoke();
    }

    /// <summary>
    /// Raises the show event.
    /// </summary>
    protected virtual void OnShow()
    {
        onShowEvent.Invoke();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public virtual void Close()
    {
        StartCoroutine(_Close());
    }

    IEnumerator _Close()
    {
        // Input is blocked for the whole exit sequence. BlockLayer.Remove at the end pops the most
        // recently created layer.
        BlockLayer.Show();
        yield return new WaitForSeconds(0.5f);
        
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1, 0);
        if (animType == AnimType.TopToCenter)
            yield return container.DOAnchorPosY(1200, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        else
        {
            if (scaleCenter)
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            // This mirrors the entrance: the container shrinks to zero over 0.6s and, with a
            // scaleCenter, moves toward that point at the same time.
            yield return container.DOScale(0, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        yield return mask.DOFade(0, 0.35f).WaitForCompletion();
        BlockLayer.Remove();
        OnClose();
        // Destroying the object triggers OnDestroy, which releases the preloaded assets.
        Destroy(gameObject);
    }

    /// <summary>
    /// Raises the close event.
    /// </summary>
    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (var sp in loadedSprite.Values)
        {
            if (sp != null)
            {
                if (sp.textureRect.width == sp.texture.width)
                {
                    if (sp.textureRect.height == sp.texture.height)
                    {
                        DestroyImmediate(sp);
                    }
                }
            }
        }
        foreach (var tex in loadedTexture2D.Values)
        {
            if (tex != null)
            {
                DestroyImmediate(tex);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
    }

    /// <summary>
    /// Shows the popup!
    /// </summary>
    /// <typeparam name="T">Type of the Popup</typeparam>
    public static T Show<T>(string name, Transform scaleCenter = null)
    {
        // The prefab is loaded from Resources by name and parented to the object tagged Canvas.
        Transform popTran = Instantiate<Transform>(Resources.Load<Transform>(name));
        GameObject uiCanvas = GameObject.FindGameObjectWithTag("Canvas");
        popTran.SetParent(uiCanvas.transform);
        // SetParent keeps the world position by default, so local scale and position are reset to
        // put the popup at the canvas origin at unit scale.
        popTran.localScale = Vector3.one;
        popTran.localPosition = Vector3.zero;
        BasePopUp popup = popTran.GetComponent<BasePopUp>();
        if (popup)
        {
            // This is set during Show, before Unity calls Start, so the entrance animation in
            // PreLoadComplete can use it.
            popup.scaleCenter = scaleCenter;
        }
        return popTran.GetComponent<T>();
    }
}
