/*
 * Covers a locked scene with a dimmed mask and a pulsing lock button until it is unlocked. Start
 * fades the mask in, pops the button, opens an IAP popup and then listens for the unlock event. A
 * video unlock through that popup and the event both end in Remove, which animates out, calls
 * removed and destroys the object.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.SceneManagement;

public class ScenLockedController : MonoBehaviour
{
    public static ScenLockedController Instance;
    private Tween m_yoyoTween;

    public Image mask;
    public Transform lockBtn;

    [HideInInspector]
    public string unlockId;

    public Action removed;

    private Vector3 m_LockScale;

    private IEnumerator Start()
    {
        (transform as RectTransform).offsetMin = new Vector2(0, 0);
        (transform as RectTransform).offsetMax = new Vector2(0, 0);
        Instance = this;

        // The scale set in the scene is kept so the pop-in and the 1.1 times pulse both work from
        // it.
        m_LockScale = lockBtn.localScale;

        mask.color = new Color(0, 0, 0, 0);
        lockBtn.localScale = Vector3.zero;
        lockBtn.GetComponent<Button>().enabled = false;

        // Each step waits for the last: a 0.25 s fade to 0.7 alpha, a 0.5 s pop-in, then 0.25 s
        // more before the popup and the button.
        yield return mask.DOFade(0.7f, .25f).WaitForCompletion();
        yield return lockBtn.DOScale(m_LockScale, .5f).SetEase(Ease.OutBack).WaitForCompletion();

        m_yoyoTween = lockBtn.DOScale(m_LockScale * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(.25f);
        ShowVideoAlert();
        lockBtn.GetComponent<Button>().enabled = true;
        Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, Remove);
    }

    private void ShowVideoAlert()
    {
        // The popup is placed beside this overlay under the same parent; unlockId must already be
        // set, since the popup gets it with OnUnlock.
        var popup = Instantiate<Transform>(Resources.Load<Transform>("MiniIapPopup"));
        popup.SetParent(transform.parent);
        popup.localScale = Vector3.one;
        popup.localPosition = Vector3.zero;
        var iapPopUp = popup.GetComponent<IapPopUp>();
        iapPopUp.shopType = IapPopUp.IapShopType.Full_Level;
        iapPopUp.SetVideoUnlockCallback(unlockId, OnUnlock);
    }

    private void OnUnlock()
    {
        UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
        Remove();
    }

    public void OnClickMap()
    {
        UnlockManager.loadingScenes = "MapPage";
        SceneManager.LoadScene("LoadingPage");

    }

    public void OnClickLock()
    {
        // m_yoyoTween is set near the end of Start and cleared by Remove, so taps before the pulse
        // or after removal do nothing.
        if (enabled && m_yoyoTween != null)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            ShowVideoAlert();
        }
    }

    public void Remove()
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_LEVEL, Remove);
        enabled = false;

        m_yoyoTween.Kill();
        m_yoyoTween = null;
        lockBtn.GetComponent<Button>().interactable = false;
        lockBtn.DOScale(0, .4f).SetEase(Ease.InBack);
        // removed runs and Instance is cleared only when the fade ends, 0.55 s after Remove.
        mask.DOFade(0f, .25f).SetDelay(.3f).OnComplete(() =>
        {
            if (removed != null)
                removed();
            Destroy(gameObject);
            Instance = null;
        });
    }
}
