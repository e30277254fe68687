/*
 * Runs the on-screen UI for a level page. DOTween slides side bars and corner buttons in and out,
 * loops a hand-pointer hint between two points, and shows a progress scrollbar while a tool is in
 * use. OnClickNext advances a step counter: first to the second-stage UI, then it hides all bars
 * and starts the story controller's animation. While a tool process is active, Update copies a
 * completion rate, chosen by tool index, into the scrollbar each frame. Many calls go through
 * Level14PageManager.Instance, so that singleton and its controllers must exist before these
 * methods run.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Level14PageUIController : MonoBehaviour
{
    public RectTransform btnMap;
    public RectTransform btnNext;
    public RectTransform btnMoregame;
    public RectTransform btnPhoto;
    public RectTransform firstBar;
    public RectTransform secondBar;
    public RectTransform thirdBar;
    public RectTransform fourthBar;
    public RectTransform content;
    public RectTransform handTip;

    public FoamTool tool1;
    public Scrollbar process;

    /// <summary>
    /// True between ToolProcessStart and ToolProcessEnd; Update refreshes the scrollbar only while
    /// it is set.
    /// </summary>
    private bool m_isProcess;
    /// <summary>
    /// Kept so ShowHandTip and HideHandTip can kill the running hint loop before starting a new one
    /// or hiding it.
    /// </summary>
    private Sequence m_HandTipQue;
    /// <summary>
    /// Step 1 shows the second UI, step 2 hides the bars and starts the story animation, and any
    /// later value repeats that and also hides the necklace design.
    /// </summary>
    private int m_step = 1;

    /// <summary>
    /// Set by ToolProcessStart; Update uses it to pick a completion rate, and ToolProcessEnd checks
    /// it for 10.
    /// </summary>
    private int m_toolIndex;

    void Awake()
    {
        // Hidden at start so the bar first appears when ShowUI slides it in.
        firstBar.gameObject.SetActive(false);
    }


    public void Init()
    {

    }

    public void UnlockContents()
    {
        // Passing true includes inactive children, so buttons on hidden objects are unlocked too.
        var toolButtons = fourthBar.GetComponentsInChildren<ToolIconButton>(true);
        foreach(var item in toolButtons)
        {
            if(item.iapShopType == IapPopUp.IapShopType.Full_Decora)
            {
                item.Unlock(true);
            }
        }
    }

    public void UnlockLevels()
    {
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        // Resets the image to opaque white, because each pass of the loop ends faded to zero.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Moving to last sibling draws the hint above the other children.
        handTip.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // -1 loops until killed. One pass is a 0.2s fade-in, the move, a 0.2s fade-out and a 0.2s
        // pause, so a during of 1 gives a 1.6s cycle.
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI()
    {
        // Covers input while the bar animates; removed after the last child has slid back.
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        // Skips child 0 and moves at most children 1 to 7 by 200 to the left, so the later loop
        // can slide them back to their layout positions.
        for (int i = 1; i < firstBar.childCount && i < 8; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            var pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }

        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // Waits for the bar to reach x = 85 before its children start moving.
        yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        for (int i = 1; i < firstBar.childCount && i < 8; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            // Each child returns by +200, staggered by 0.1s with a click sound per child.
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }
        BlockLayer.Remove();

        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMap.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        btnPhoto.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.5f);
    }

    public void ShowSecondUI()
    {
        HideFirstBar();
        ShowSecondBar();

        Level14PageManager.Instance.viewController.aaronMakeup.gameObject.SetActive(false);
        Level14PageManager.Instance.viewController.aaronDress.gameObject.SetActive(true);
    }

    public void HideFirstBar()
    {
        // Stops any running tween on the bar, such as the ShowUI slide, so it cannot fight the
        // hide.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The bar is deactivated only once it has slid fully out.
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }

    public void HideBtns()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnMap.DOScale(Vector3.zero, 0.2f);
        btnPhoto.DOScale(Vector3.zero, 0.2f);
    }

    public void ShowSecondBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        // The third bar leaves first, and the second bar slides in only after that finishes.
        thirdBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            secondBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.InBack);
        });
    }

    public void ShowThirdBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        thirdBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.InBack);
    }

    public void ShowFourthBar()
    {
        // Content jumps to y = 557 and scrolls back to 0 over one second once the fourth bar has
        // arrived.
        content.DOAnchorPosY(557, 0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        thirdBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            fourthBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                content.DOAnchorPosY(0, 1);
            });
        });
    }

    public void HideFourthBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        // Reverses ShowFourthBar: the fourth bar leaves, then the third bar returns.
        fourthBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            thirdBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.InBack);
        });
    }

    public void HideAllBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        // Moves all four bars off together without deactivating them.
        firstBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack);
        secondBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack);
        thirdBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack);
        fourthBar.DOAnchorPosX(-150, 0.4f).SetEase(Ease.InBack);
    }

    public void OnClickNext()
    {
        if (m_step == 1)
        {
            btnNext.gameObject.SetActive(false);
            ShowSecondUI();
            m_step = 2;
        }
        else if (m_step == 2)
        {
            btnNext.gameObject.SetActive(false);
            HideAllBar();
            m_step = 3;
            // The coroutine is started on the story controller, not on this component.
            Level14PageManager.Instance.storyController.StartCoroutine(Level14PageManager.Instance.storyController.ShowAnim());
        }
        else
        {
            HideAllBar();
            btnNext.gameObject.SetActive(false);
            Level14PageManager.Instance.viewController.necklaceDesign.gameObject.SetActive(false);
            Level14PageManager.Instance.storyController.StartCoroutine(Level14PageManager.Instance.storyController.ShowAnim());
        }
    }

    public IEnumerator GoNext()
    {
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        Level14PageManager.Instance.levelfinishParticle.Play();
        AudioManager.Instance.PlayMusic("Level7/6");
        yield return new WaitForSeconds(2f);
        // The level number is saved before the scene changes.
        UnlockManager.currentLv = 2;
        UnlockManager.instance.SaveCurrentlv();

        // Sets the target name to MapPage, then loads LoadingPage.
        UnlockManager.loadingScenes = "MapPage";
        SceneManager.LoadScene("LoadingPage");
    }

    public void ToolProcessStart(int toolIndex)
    {
        m_isProcess = true;
        m_toolIndex = toolIndex;
        process.gameObject.SetActive(true);
    }

    public void ToolProcessEnd()
    {
        m_isProcess = false;
        process.gameObject.SetActive(false);
        // Only the hammer tool, index 10, clears a flag on the view controller when its process
        // ends.
        if(m_toolIndex == 10)
        {
            Level14PageManager.Instance.viewController.hammerStatus = false;
        }
    }

    void Update()
    {
        if (m_isProcess)
        {
            // Indices not listed here, such as 2 or 4, leave the scrollbar size unchanged. Unity
            // clamps Scrollbar.size to the range 0 to 1.
            if (m_toolIndex == 1)
            {
                process.size = tool1.completePecent;
            }
            else if (m_toolIndex == 3)
            {
                process.size = Level14PageManager.Instance.viewController.windCompleteRate;
            }
            else if (m_toolIndex == 5)
            {
                process.size = Level14PageManager.Instance.viewController.sprayCompleteRate;
            }
            else if (m_toolIndex == 9)
            {
                process.size = Level14PageManager.Instance.viewController.meltCompleteRate;
            }
            else if (m_toolIndex == 10)
            {
                process.size = Level14PageManager.Instance.viewController.hammerCompleteRate;
            }
            else if (m_toolIndex == 11)
            {
                process.size = Level14PageManager.Instance.viewController.crackCompleteRate;
            }
            else if (m_toolIndex == 12)
            {
                process.size = Level14PageManager.Instance.viewController.rustCompleteRate;
            }


        }
    }
}
