/*
 * Runs the repair page's UI. ShowUI drops the top buttons into view, and "Arrow" hints mark the
 * three repair buttons. Each repair button opens its panel, and CheckComplete then reads the STEP
 * flags on Level19PageManager to disable finished buttons and reveal Next. m_step moves Next
 * through its stages: from 1 it zooms Middle_Anchor in and opens the monitor, and from 2 it hides
 * the anchor and starts the story animation. HideMonitor zooms back and shows Next again, and
 * GoNext saves unlock progress and loads the "End" scene through a Loading2 prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level19PageUIController : MonoBehaviour {
    public AudioClip    bgm;
    public RectTransform btnMap;
    public RectTransform btnNext;
    public RectTransform btnMoregame;
    public RectTransform btnPhoto;

    public RectTransform Middle_Anchor;
    public Button       btnDisplay;
    public Button       btnMainFrame;
    public Button       btnKeyboard;
    public RectTransform handTip;

    public Scrollbar    process;
    MainFrameController mainFrame;
    Sequence            m_HandTipQue;
    int                 m_step = 1;

    void Awake()
    {
        
    }

    public void Init()
    {
    }

    public void UnlockContents()
    {
        
    }

    public void UnlockLevels()
    {
        
    }

    public void HideHandTip()
    {
        // Killing the previous sequence first keeps a new call from running a second looping
        // sequence on the same hand.
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        // Alpha is reset to opaque because a killed loop may have left the image faded out.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Moving the hand to the last sibling draws it above the other children of its parent.
        handTip.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // The loop repeats until HideHandTip kills it: a 0.2s fade in, the move over during, a
        // 0.2s fade out and a 0.2s pause, so during = 1 gives a 1.6s cycle.
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The buttons drop in staggered, at delays of 0.1s and 0.2s, and OutBack makes them
        // overshoot slightly. The three RopeSwing sounds fire at 0, 0.2 and 0.5s.
        btnMap.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        btnPhoto.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", delay: 0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", delay: 0.5f);
    }

    /// <summary>
    /// These overloads toggle a child named "Arrow" under the given button, not the tweened
    /// handTip. Find returns null when no such child exists, and this call would then throw.
    /// </summary>
    public void HideHandTip(Transform tool)
    {
        tool.Find("Arrow").gameObject.SetActive(false);
    }

    public void ShowHandTip(Transform tool)
    {
        tool.Find("Arrow").gameObject.SetActive(true);
    }

    public void OnStartRepair()
    {
        Middle_Anchor.gameObject.SetActive(true);
        ShowHandTip(btnDisplay.transform);
        ShowHandTip(btnMainFrame.transform);
        ShowHandTip(btnKeyboard.transform);
        
    }

    public void OnClickDisplay()
    {
        // Every panel click hides all three arrows, and CheckComplete later shows the arrows again
        // for the unfinished steps.
        DisplayController.Show("display");
        HideHandTip(btnDisplay.transform);
        HideHandTip(btnMainFrame.transform);
        HideHandTip(btnKeyboard.transform);
    }

    public void OnClickKeyboard()
    {
        KeyboardController.Show("Keyboard");
        HideHandTip(btnDisplay.transform);
        HideHandTip(btnMainFrame.transform);
        HideHandTip(btnKeyboard.transform);
    }

    public void OnClickMainFrame()
    {
        AudioManager.Instance.PlaySoundEffect("Level19/mainframe");
        // The returned controller is kept in mainFrame.
        mainFrame = MainFrameController.Show("Mainframe");
        HideHandTip(btnDisplay.transform);
        HideHandTip(btnMainFrame.transform);
        HideHandTip(btnKeyboard.transform);
    }

    public IEnumerator CheckComplete()
    {
        // The flags are read only after a 0.1s wait. STEP_1 maps to the mainframe, STEP_2 to the
        // display and STEP_3 to the keyboard.
        yield return new WaitForSeconds(0.1f);
        if (!Level19PageManager.Instance.STEP_1) {
                        ShowHandTip(btnMainFrame.transform);
                } else {
                        btnMainFrame.interactable = false;
                }
        if (!Level19PageManager.Instance.STEP_2) {
                        ShowHandTip(btnDisplay.transform);
                } else {
                        btnDisplay.interactable = false;
                }
        if (!Level19PageManager.Instance.STEP_3) {
                        ShowHandTip(btnKeyboard.transform);
                } else {
                        btnKeyboard.interactable = false;
                }
        // Next appears only when all three flags are set, and the first click on it starts
        // ShowMonitor.
        if(Level19PageManager.Instance.STEP_1 &&
           Level19PageManager.Instance.STEP_2 &&
           Level19PageManager.Instance.STEP_3)
        {
            btnNext.gameObject.SetActive(true);
        }
    }

    public IEnumerator ShowMonitor()
    {
        AudioManager.Instance.PlayBgMusic(bgm);
        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlaySoundEffect("Level19/enlarge", delay: 0);
        // Move and scale run together for 1s, and the monitor panel opens only when the scale
        // tween completes.
        Middle_Anchor.DOLocalMove(new Vector3(-118,-422,0), 1f);
        Middle_Anchor.DOScale(Vector3.one * 2, 1f).OnComplete(() => { MonitorController.Show("Monitor"); });
    }

    public IEnumerator HideMonitor()
    {
        // The page music from the manager is restored before the zoom back.
        AudioManager.Instance.PlayBgMusic(Level19PageManager.Instance.bgMusic);
        yield return new WaitForSeconds(1f);
        Middle_Anchor.DOLocalMove(Vector3.zero, 1f);
        // Once the anchor is back at scale one, CheckLevelComplete runs and Next is shown again.
        // At that point m_step is 2, so the next click starts the story.
        Middle_Anchor.DOScale(Vector3.one, 1f).OnComplete(() => {
            Level19PageManager.Instance.CheckLevelComplete();
            btnNext.gameObject.SetActive(true);
        });
    }

    public void OnClickNext()
    {
        // Next is hidden on every click. Once m_step reaches 3, a click only hides it.
        btnNext.gameObject.SetActive(false);
        if(m_step == 1)
        {
            m_step = 2;
            StartCoroutine(ShowMonitor());
        }else if(m_step == 2)
        {
            Middle_Anchor.gameObject.SetActive(false);
            // The coroutine is started on storyController, so it runs on that component.
            Level19PageManager.Instance.storyController.StartCoroutine(Level19PageManager.Instance.storyController.ShowAnim());
            m_step = 3;
        }
    }

    public IEnumerator GoNext()
    {
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        Level19PageManager.Instance.levelfinishParticle.Play();
        yield return new WaitForSeconds(2f);
        // currentLv is set to 1 before both save calls.
        UnlockManager.currentLv = 1;
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.instance.SaveLvCompleteCount();
        GameObject          loader  = Instantiate(Resources.Load<GameObject>("Loading2"));
        Loading2            loading = loader.GetComponent<Loading2>();
        loading.delay      = 1f;
        loading.isAutoLoad = true;
        loading.nextScene  = "End";
        // The loader shows for a 1s delay and then loads the "End" scene on its own.
        loading.StartCoroutine(loading.ShowLoading());
    }
}
