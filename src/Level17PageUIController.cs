/*
 * Runs the Level 17 page interface: it slides in the top buttons, steps the player through the
 * cleaning tasks, opens the piano, violin and staff popups and finally leaves for the map.
 * StartClean reads the STEP_1 to STEP_3 flags on Level17PageManager and presents the first
 * unfinished task. The view controller's completion handlers set each flag and start StartClean
 * again, so the tasks advance one by one until HideBookshelf enables the three instrument buttons.
 * The piano and violin controllers returned by their Show calls are cached here for UnlockContents
 * and for the progress bar that Update refreshes between ToolProcessStart and ToolProcessEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Level17PageUIController : MonoBehaviour {
    public RectTransform btnMap;
    public RectTransform btnNext;
    public RectTransform btnMoregame;
    public RectTransform btnPhoto;
    public RectTransform btnPiano;
    public RectTransform btnViolin;
    public RectTransform btnStaff;
    public RectTransform piano;
    public RectTransform violinBox;
    public RectTransform book1;
    public RectTransform book2;
    public RectTransform book3;
    public RectTransform duster;
    public RectTransform besom;
    public RectTransform Middle_Anchor;
    public Transform Cotainer;
    public Scrollbar process;

    /// <summary>
    /// Assigned only by OnClickPiano and null before it; Update reads it for tool indices 2 and 3,
    /// so those indices depend on the piano popup having been opened first.
    /// </summary>
    PianoController pianoController;
    ViolinController violinController;
    Sequence m_HandTipQue;

    /// <summary>
    /// True from ToolProcessStart until ToolProcessEnd; while it is false, Update leaves the
    /// progress bar untouched.
    /// </summary>
    bool m_isProcess;

    /// <summary>
    /// Picks the source for the progress bar: 1 is the view controller's cleanCompleteRate, 2 is
    /// the piano's crackCompleteRate and 3 its scratchCompleteRate; any other value leaves the bar
    /// unchanged.
    /// </summary>
    int m_toolIndex;

    void Awake() {

    }

    public void Init() {
    }

    public void UnlockLevels() {
    }

    /// <summary>
    /// Unlocks only Full_Decora buttons, including those on inactive children because of the true
    /// argument; popups that have not been opened yet are skipped by the null checks.
    /// </summary>
    public void UnlockContents() {
        if (pianoController) {
            var toolBtns = pianoController.content.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var button in toolBtns) {
                if (button.iapShopType == IapPopUp.IapShopType.Full_Decora) {
                    button.Unlock(true);
                }

            }
        }

        if (violinController) {
            var toolBtns = violinController.content.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var button in toolBtns) {
                if (button.iapShopType == IapPopUp.IapShopType.Full_Decora) {
                    button.Unlock(true);
                }

            }
        }

        // book1 may have no ToolIconButton, so the result is checked before its shop type is read.
        var bookBtn = book1.GetComponent<ToolIconButton>();
        if (bookBtn && bookBtn.iapShopType == IapPopUp.IapShopType.Full_Decora) {
            bookBtn.Unlock(true);
        }
    }

    /// <summary>
    /// Both hint helpers expect a direct child named "Arrow" on the given transform.
    /// </summary>
    public void HideHandTip(Transform tool) {
        tool.Find("Arrow").gameObject.SetActive(false);
    }

    public void ShowHandTip(Transform tool) {
        tool.Find("Arrow").gameObject.SetActive(true);
    }

    /// <summary>
    /// Staggered drop-in: map and photo start after 0.1 s and more-games after 0.2 s, each taking
    /// 0.2 s with an OutBack overshoot.
    /// </summary>
    public IEnumerator ShowTopUI() {
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        btnMap.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        btnPhoto.DOAnchorPosY(-160, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    /// <summary>
    /// Shrinks the buttons to zero scale; ShowTopUI animates only anchored Y, so it does not bring
    /// the scale back.
    /// </summary>
    public void HideBtns() {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnMap.DOScale(Vector3.zero, 0.2f);
        btnPhoto.DOScale(Vector3.zero, 0.2f);
    }

    /// <summary>
    /// After a 1 s wait, zooms in on the bookshelf over 1 s: Cotainer moves to world (3, -0.5) and
    /// Middle_Anchor to local (300, -50), both scaled to 1.8.
    /// </summary>
    public IEnumerator ShowBookshelf() {
        yield return new WaitForSeconds(1f);
        Cotainer.DOMove(new Vector3(3, -0.5f, 0), 1f);
        Cotainer.DOScale(Vector3.one * 1.8f, 1f);

        Middle_Anchor.DOLocalMove(new Vector3(300, -50, 0), 1f);
        Middle_Anchor.DOScale(Vector3.one * 1.8f, 1f).OnComplete(() => {
            // While book1 still has a lockImg child, only its doubleLock is cleared and its drag
            // stays off; otherwise dragging is enabled directly.
            var lockImg = book1.Find("lockImg");
            if (lockImg)
            {
                book1.GetComponent<CollisionTriggerTool>().doubleLock = false;
            }
            else
            {
                book1.GetComponent<UGUIDrag>().enabled = true;
            }

            book2.GetComponent<UGUIDrag>().enabled = true;
            book3.GetComponent<UGUIDrag>().enabled = true;

            ShowHandTip(book1);
        });
    }

    /// <summary>
    /// 恢复原样
    /// </summary>
    /// <returns></returns>
    public IEnumerator HideBookshelf() {
        // Returns both transforms to the origin at scale 1, reversing ShowBookshelf; the
        // instrument buttons and their hints turn on only once that tween finishes.
        yield return new WaitForSeconds(1f);
        Cotainer.DOMove(Vector3.zero, 1f);
        Cotainer.DOScale(Vector3.one, 1f);

        Middle_Anchor.DOLocalMove(Vector3.zero, 1f);
        Middle_Anchor.DOScale(Vector3.one, 1f).OnComplete(() => {
            btnPiano.GetComponent<Button>().enabled = true;
            btnViolin.GetComponent<Button>().enabled = true;
            btnStaff.GetComponent<Button>().enabled = true;
            ShowHandTip(btnPiano);
            ShowHandTip(btnViolin);
            ShowHandTip(btnStaff);
        });
    }

    /// <summary>
    /// Picks the first step whose flag is unset. Example: STEP_1 true and STEP_2 false slides the
    /// duster to local x -15 and enables its drag. Once all three flags are set, the bookshelf is
    /// zoomed back out.
    /// </summary>
    public IEnumerator StartClean() {
        yield return new WaitForSeconds(0.1f);
        if (!Level17PageManager.Instance.STEP_1) {
            besom.DOLocalMoveX(-77, 1f).OnComplete(() => {
                besom.GetComponent<UGUIDrag>().enabled = true;
                ShowHandTip(besom);
            });
        }
        else if (!Level17PageManager.Instance.STEP_2) {
            duster.DOLocalMoveX(-15, 1f).OnComplete(() => {
                duster.GetComponent<UGUIDrag>().enabled = true;
                ShowHandTip(duster);
            });
        } else if (!Level17PageManager.Instance.STEP_3) {
            StartCoroutine(ShowBookshelf());
        }
        else {
            StartCoroutine(HideBookshelf());
        }
    }

    public void OnClickPiano() {
        AudioManager.Instance.PlaySoundEffect("Level17/piano");

        // Cached so UnlockContents and the crack and scratch progress can reach the piano popup.
        pianoController = PianoController.Show("Piano");
        HideHandTip(btnPiano);
        HideHandTip(btnViolin);
        HideHandTip(btnStaff);
    }

    public void OnClickStaff() {
        AudioManager.Instance.PlaySoundEffect("Level17/staff");

        StaffController.Show("Staff");
        HideHandTip(btnPiano);
        HideHandTip(btnViolin);
        HideHandTip(btnStaff);
    }

    public void OnClickViolin() {
        AudioManager.Instance.PlaySoundEffect("Level17/violin");

        // The popup name "Vinlon" is passed exactly as written.
        violinController = ViolinController.Show("Vinlon");
        HideHandTip(btnPiano);
        HideHandTip(btnViolin);
        HideHandTip(btnStaff);
    }

    /// <summary>
    /// Shows hints again on instruments whose STEP_4, STEP_5 or STEP_6 flag is still unset, then
    /// waits 1 s before asking the manager whether the level is done; btnNext appears only on true.
    /// </summary>
    public IEnumerator CheckComplete() {
        if (!Level17PageManager.Instance.STEP_4)
            ShowHandTip(btnPiano);
        if (!Level17PageManager.Instance.STEP_5)
            ShowHandTip(btnViolin);
        if (!Level17PageManager.Instance.STEP_6)
            ShowHandTip(btnStaff);

        yield return new WaitForSeconds(1f);
        if (Level17PageManager.Instance.CheckLevelComplete(true)) {

            btnNext.gameObject.SetActive(true);
        }
    }

    public void OnClickNext() {
        this.Middle_Anchor.gameObject.SetActive(false);
        Level17PageManager.Instance.viewController.good.gameObject.SetActive(true);
        Level17PageManager.Instance.storyController.StartCoroutine(Level17PageManager.Instance.storyController.ShowAnim());
        this.btnNext.gameObject.SetActive(false);
    }

    /// <summary>
    /// After the finish particle and a 2.5 s wait, stores level 5 and saves it, records "MapPage"
    /// in UnlockManager.loadingScenes and then loads the LoadingPage scene.
    /// </summary>
    public IEnumerator GoNext() {
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");

        Level17PageManager.Instance.levelfinishParticle.Play();
        yield return new WaitForSeconds(2.5f);
        UnlockManager.currentLv = 5;
        UnlockManager.instance.SaveCurrentlv();
        UnlockManager.loadingScenes = "MapPage";
        SceneManager.LoadScene("LoadingPage");
    }

    public void ToolProcessStart(int toolIndex) {
        m_isProcess = true;
        m_toolIndex = toolIndex;
        process.gameObject.SetActive(true);
    }

    public void ToolProcessEnd() {
        m_isProcess = false;
        process.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies the chosen rate into the bar every frame; Unity clamps Scrollbar.size to 0..1, so
    /// rates above 1 show a full bar.
    /// </summary>
    void Update() {
        if (m_isProcess) {
            if (m_toolIndex == 1) {
                process.size = Level17PageManager.Instance.viewController.cleanCompleteRate;
            } else if (m_toolIndex == 2) {
                process.size = pianoController.crackCompleteRate;
            } else if (m_toolIndex == 3) {
                process.size = pianoController.scratchCompleteRate;
            }
        }
    }
}
