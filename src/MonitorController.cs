/*
 * Runs the monitor popup, where the player picks a room, steps through three stills per room with
 * Play and Fast Forward, and then closes. m_picIndex holds the current still: the locker room
 * starts at 0 and the music room at 3. Each StartMonitor run shows snow for 2 s, moves the
 * progress handle, increments the index, plays that index's sound and loads {index}.png from the
 * streaming assets. At index 3 or 6 the arrow points to Return, and OnButtonReturn resets the view
 * and leads to the music room or, once m_complete is set at 6, to Close. Close sets STEP_4 and
 * asks the UI controller to hide the monitor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MonitorController : BasePopUp
{
    [Space]
    public Image bg;
    [Space]
    public Image blackscreen;
    [Space]
    public Image snowscreen1;
    [Space]
    public Image snowscreen2;
    [Space]
    public Image videoscreen;

    public RectTransform senceSelect;
    public RectTransform display;
    public RectTransform processhandle;
    public RectTransform labelSchool;
    public RectTransform labelLocker;
    public RectTransform labelMusic;
    public RectTransform handTip;

    public Button btnClose;
    public Button btnReturn;
    public Button btnFastForward;
    public Button btnPlay;
    public Button btnLockerRoom;
    public Button btnMusicRoom;

    public Animator snowscreen;

    private WirePopupController wirePopupController;
    /// <summary>
    /// Locker room runs 0→3 and music room 3→6; the value doubles as the still's file name.
    /// </summary>
    private int m_picIndex;
    /// <summary>
    /// Set at index 6; it stops further arrow hints and routes Return to the close button.
    /// </summary>
    private bool m_complete;

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["computer/monitorbg.png"];
        blackscreen.sprite = loadedSprite["computer/blackscreen.png"];
        snowscreen1.sprite = loadedSprite["computer/snowscreen1.png"];
        snowscreen2.sprite = loadedSprite["computer/snowscreen2.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The first hint points at the locker room button.
        ShowTip(btnLockerRoom.transform.Find("Arrow"));
    }

    // 显示
    public void ShowTip(Transform arrow)
    {
        // Once the sequence is complete, no new arrows appear.
        if (!m_complete)
        {
            arrow.gameObject.SetActive(true);
        }
    }

    // 隐藏
    public void HideTip(Transform arrow)
    {
        arrow.gameObject.SetActive(false);
    }

    // 关闭
    public void OnButtonClose()
    {
        btnClose.interactable = false;
        StartCoroutine(Complete());
    }

    // 返回
    public void OnButtonReturn()
    {
        snowscreen.gameObject.SetActive(false);
        processhandle.DOKill(false);
        // Stops any pending StartMonitor or image load, so returning mid-play can't later
        // re-enable fast forward or show a still.
        StopAllCoroutines();
        display.gameObject.SetActive(false);
        senceSelect.gameObject.SetActive(true);
        labelSchool.gameObject.SetActive(true);
        labelLocker.gameObject.SetActive(false);
        labelMusic.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(true);
        btnReturn.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(true);
        videoscreen.gameObject.SetActive(false);
        btnFastForward.interactable = false;
        // Completed: point to Close. Otherwise the only remaining step is the music room, so its
        // button is armed and hinted.
        if (m_complete)
        {
            btnClose.transform.Find("Arrow").gameObject.SetActive(true);
            btnClose.interactable = true;
        }
        else
        {
            btnReturn.interactable = false;
            ShowTip(btnMusicRoom.transform.Find("Arrow"));
            btnMusicRoom.interactable = true;
        }
        // -120 is the handle's start position; StartMonitor advances it from there.
        processhandle.DOLocalMoveX(-120, 0.5f);
    }

    // 按play播放
    public void OnButtonPlay()
    {
        btnPlay.gameObject.SetActive(false);
        StartCoroutine(StartMonitor());
    }

    // 按fast forward快进
    public void OnButtonFastForward()
    {
        // Disabled here and re-enabled 2.5 s later inside StartMonitor, so a second press can't
        // start an overlapping run.
        btnFastForward.interactable = false;
        StartCoroutine(StartMonitor());
    }

    // 按locker room
    public void OnButtonLockerRoom()
    {
        // Index 0 makes the first Play show still 1.
        m_picIndex = 0;
        senceSelect.gameObject.SetActive(false);
        display.gameObject.SetActive(true);
        labelSchool.gameObject.SetActive(false);
        labelLocker.gameObject.SetActive(true);
        btnClose.gameObject.SetActive(false);
        btnReturn.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Level19/locker_room_0");
    }

    // 按music room
    public void OnButtonMusicRoom()
    {
        // Index 3 makes the first Play show still 4, and the handle restarts at the first notch
        // because 3 % 3 is 0.
        m_picIndex = 3;
        senceSelect.gameObject.SetActive(false);
        display.gameObject.SetActive(true);
        labelSchool.gameObject.SetActive(false);
        labelMusic.gameObject.SetActive(true);
        btnClose.gameObject.SetActive(false);
        btnReturn.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Level19/music_room_0");
    }

    // 开始播放
    private IEnumerator StartMonitor()
    {
        videoscreen.gameObject.SetActive(false);
        snowscreen.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Tool/35832_SFX");
        // The handle's target is -120 + 118 × (index % 3 + 1). Index 0 gives -2, 1 gives 116 and 2
        // gives 234, and index 3 gives -2 again for the music room.
        processhandle.DOLocalMoveX(-120 + 118 * (m_picIndex % 3 + 1), 2f);
        yield return new WaitForSeconds(2f);
        snowscreen.gameObject.SetActive(false);
        AudioManager.Instance.StopSoundEffect("Tool/35832_SFX");
        m_picIndex++;
        // After incrementing, indexes 4–6 play music_room_1–3 and 1–3 play locker_room_1–3.
        if (m_picIndex > 3)
        {
            AudioManager.Instance.PlaySoundEffect("Level19/music_room_" + (m_picIndex - 3));
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Level19/locker_room_" + m_picIndex);
        }
        // Loading is not awaited; the still appears whenever it is ready, independent of the 0.5 s
        // wait below.
        StartCoroutine(LoadMonitorTexture());
        yield return new WaitForSeconds(0.5f);
        btnFastForward.interactable = true;
        // The last still of a room disables fast forward and leaves Return as the only way on.
        if (m_picIndex == 3 || m_picIndex == 6)
        {
            ShowTip(btnReturn.transform.Find("Arrow"));
            btnReturn.interactable = true;
            btnFastForward.interactable = false;
        }
        else if (!m_complete)
        {
            ShowTip(btnFastForward.transform.Find("Arrow"));
        }
        if (m_picIndex == 6)
        {
            btnPlay.transform.Find("Arrow").gameObject.SetActive(false);
            m_complete = true;
        }
    }

    //读取本地监控图片  
    private IEnumerator LoadMonitorTexture(System.Action callBack = null)
    {
        // File names follow the index, e.g. still 4 is computer/monitor/4.png under the streaming
        // assets path.
        string url = ResManager.streamingAssetPath + "computer/monitor/" + m_picIndex + ".png";
        WWW www = new WWW(url);

        yield return www;

        if (www.isDone)
        {
            // The previous runtime-created sprite and texture are destroyed before replacing them;
            // packed sprites are left alone.
            if (videoscreen.sprite && !videoscreen.sprite.packed && videoscreen.sprite.texture)
            {
                DestroyImmediate(videoscreen.sprite.texture, false);
                DestroyImmediate(videoscreen.sprite, false);
            }

            Texture2D tex = www.textureNonReadable;
            // The new sprite covers the whole texture, with a centred pivot and 100 pixels per
            // unit.
            videoscreen.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            videoscreen.gameObject.SetActive(true);
        }

        if (callBack != null)
        {
            callBack();
        }

        www.Dispose();
    }

    // 完成
    public IEnumerator Complete()
    {
        // Same timing as the frame popup's finish, but it sets STEP_4 and hands off to HideMonitor
        // when the popup closes.
        yield return new WaitForSeconds(1f);
        Level19PageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
        Level19PageManager.Instance.quanpingsmallParticle.Play();
        Level19PageManager.Instance.STEP_4 = true;
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove();
        onCloseEvent.AddListener(() =>
        {
            Level19PageManager.Instance.uiController.StartCoroutine(Level19PageManager.Instance.uiController.HideMonitor());
        });
        Close();
    }

    // 加载prefab
    public static new MonitorController Show(string name, Transform scaleCenter = null)
    {
        //加载预设   
        Transform t = Instantiate(Resources.Load<Transform>(name));
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        // Same setup as the other popups, but the prefab is parented under Middle_Anchor2.
        Transform parent = canvas.transform.Find("Middle_Anchor2");
        t.SetParent(parent);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
        BasePopUp pop = t.GetComponent<BasePopUp>();
        if (pop)
        {
            pop.scaleCenter = scaleCenter;
        }
        return t.GetComponent<MonitorController>();
    }
}
