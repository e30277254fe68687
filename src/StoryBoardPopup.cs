/*
 * Shows a story card with a background and a text image, plays its sound and closes itself after
 * soundTime seconds. ShowStoryBoard fills the URL and sound fields, Start adds both URLs to
 * preLoadTextures before handing over to base.Start, and OnStart assigns the loaded textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryBoardPopup : BasePopUp
{
    public RawImage bg;
    public RawImage txtInfo;

    [HideInInspector]
    public string bgUrl;
    [HideInInspector]
    public string txtInfoUrl;
    [HideInInspector]
    public string sound;
    [HideInInspector]
    public float soundTime;

    protected override IEnumerator Start()
    {
        // The existing entries are copied and kept, so preLoadTextures must not be null here.
        var assets = new List<BasePageManager.Asset>(preLoadTextures);

        var item = new BasePageManager.Asset();
        item.path = bgUrl;
        item.type = BasePageManager.AssetType.Texture2D;
        assets.Add(item);

        item = new BasePageManager.Asset();
        item.path = txtInfoUrl;
        item.type = BasePageManager.AssetType.Texture2D;
        assets.Add(item);

        preLoadTextures = assets.ToArray();

        // The base coroutine is returned, not started, so Unity runs it as this Start.
        return base.Start();
    }

    protected override void OnStart()
    {
        // The background is optional, while the text texture is read directly and throws if it is
        // missing.
        if (loadedTexture2D.ContainsKey(bgUrl))
        {
            bg.texture = loadedTexture2D[bgUrl];
        }
        txtInfo.texture = loadedTexture2D[txtInfoUrl];
        txtInfo.SetNativeSize();
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlayMusic(sound, 1.0f, false);
        // The timed Close is cancelled in Close, so a manual close is not followed by a second
        // one.
        Invoke("Close", soundTime);
    }

    public static StoryBoardPopup ShowStoryBoard(
                        string bgUrl,
                        string txtInfoUrl,
                        string sound,
                        float soundTime)
    {
        var pop = Show<StoryBoardPopup>("StoryBoardPopup");
        pop.bgUrl = bgUrl;
        pop.txtInfoUrl = txtInfoUrl;
        pop.sound = sound;
        pop.soundTime = soundTime;
        return pop;
    }

    public override void Close()
    {
        CancelInvoke("Close");
        base.Close();
        // The music is stopped by the same path given to PlayMusic in OnShow.
        AudioManager.Instance.StopMusicByPath(sound);
    }
}
