/*
 * Runs the computer-case puzzle popup as a chain of drag and button steps, where each handler arms
 * the next through shared counters and the handTip hint. OnOpenCover runs twice, keyed on
 * m_coverCount: the first pull sparks and points to the wire button, and the second reveals four
 * screws and the first screwdriver. Each screwdriver drop goes to OnHoverScrew, where m_screwCount
 * chooses between unscrewing and refitting, and counts 4 and 8 hook OnTool1Back or OnTool2Back
 * onto the drag tween. The DVD button toggles open and close through DVDOpen, and OnHoverDvd
 * inserts the disc between those two presses. Finishing sets STEP_1 and closes, asking the UI
 * controller to run CheckComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MainFrameController : BasePopUp
{
    [Space]
    public Image bg;
    [Space]
    public Image frame;
    [Space]
    public Image dvd1;
    [Space]
    public Image dvd2;
    [Space]
    public Image dvd3;
    /// <summary>
    /// Parent that the cover tool is moved under once its second pull finishes.
    /// </summary>
    public RectTransform outside;
    public RectTransform dvdTip;
    /// <summary>
    /// Drop target for the second cover pull; only WireComplete activates it.
    /// </summary>
    public RectTransform coverCollider2;
    /// <summary>
    /// Hint hand shared by every step; it rests at scale 0.8, and its pulses tween it up to 1.
    /// </summary>
    public RectTransform handTip;
    public Button btnWire;
    public Button btnDvd;
    public Button btnClose;
    public Button btnComplete;
    public CollisionTriggerTool ToolCover;
    public ParticleSystem spark;

    private WirePopupController wirePopupController;
    /// <summary>
    /// Screws handled so far: at 0–3 OnHoverScrew takes the removal branch, and at 4 and above the
    /// refit branch.
    /// </summary>
    private int m_screwCount;
    /// <summary>
    /// 0 before the first cover pull, and 1 or more after it; OnOpenCover picks its scale, rotation
    /// and follow-up from this.
    /// </summary>
    private int m_coverCount;
    /// <summary>
    /// DVD tray state, flipped on each DVD button press; true means open.
    /// </summary>
    private bool m_dvdStatus;

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["instrument/bg.png"];
        frame.sprite = loadedSprite["computer/frame.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    // 拖拽螺丝刀
    public void OnHoverScrew(CollisionTriggerTool tool)
    {
        // Input is blocked and the tool's drag and trigger are switched off for the whole
        // animation; the innermost callback restores them and removes the block.
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        tool.enabled = false;
        Transform target = tool.drager.dragTarget;

        // 拧前4个螺丝
        if (m_screwCount < 4)
        {
            // The -67 x offset lines the screwdriver tip up with the screw before it turns; the
            // screw then slides a further 35 left as it comes out.
            // The hovered screw is kept, as the screwdriver can reach another before the fade ends.
            Transform slot = tool.currentCollider.transform;
            target.DOLocalMove(slot.localPosition + new Vector3(-67f, 3f, 0), 0.5f).OnComplete(() =>
            {
                target.DOLocalMove(target.localPosition + new Vector3(-35f, 0), 1f);
                Transform screw = slot.Find("Image");
                AudioManager.Instance.PlaySoundEffect("Tool/dingzi");
                screw.DOLocalMove(screw.localPosition + new Vector3(-35, 0), 1f).OnComplete(() =>
                {
                    screw.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
                    {
                        // The slot holding the screw is deactivated only after the 0.5 s fade, so
                        // the screw is seen fading before it disappears.
                        slot.gameObject.SetActive(false);
                    });
                    tool.drager.BackPosition();
                    tool.SetDragEnable(true);
                    tool.enabled = true;
                    Level19PageManager.Instance.quanpingsmallParticle.transform.position = slot.position;
                    Level19PageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");

                    m_screwCount++;
                    // The -= before += keeps OnTool1Back subscribed once, even if this line runs
                    // again.
                    if (m_screwCount == 4)
                    {
                        tool.drager.OnTweenOverAction -= OnTool1Back;
                        tool.drager.OnTweenOverAction += OnTool1Back;
                    }
                    BlockLayer.Remove();
                });
            });
        }
        else
        {
            // 拧后4个螺丝
            if (m_screwCount == 4)
            {
                // This sound plays only on the first refit, when the count is exactly 4.
                AudioManager.Instance.PlaySoundEffect("Level19/screwdriver2");
            }
            Transform screw = tool.currentCollider.transform.Find("Image");
            screw.GetComponent<Image>().DOFade(1, 0.5f);
            // -102 is the -67 approach offset plus the 35 slide from the removal branch, so the
            // screwdriver starts where a removed screw ended and moves +35 back to -67 as the
            // screw goes in.
            target.DOLocalMove(tool.currentCollider.transform.localPosition + new Vector3(-102, 3f, 0), 0.5f).OnComplete(() =>
            {
                target.DOLocalMove(target.localPosition + new Vector3(35, 0), 1f);
                AudioManager.Instance.PlaySoundEffect("Tool/dingzi");
                screw.DOLocalMove(screw.localPosition + new Vector3(35, 0), 1f).OnComplete(() =>
                {
                    // Removing the arrow and the collider leaves this slot with no hint and
                    // nothing to trigger.
                    Destroy(tool.currentCollider.transform.Find("Arrow").gameObject);
                    Destroy(tool.currentCollider);

                    tool.drager.BackPosition();
                    tool.SetDragEnable(true);
                    tool.enabled = true;

                    Level19PageManager.Instance.quanpingsmallParticle.transform.position = tool.currentCollider.transform.position;
                    Level19PageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");

                    m_screwCount++;
                    // The eighth screw hooks OnTool2Back, using the same -=/+= guard as at count
                    // 4.
                    if (m_screwCount == 8)
                    {
                        tool.drager.OnTweenOverAction -= OnTool2Back;
                        tool.drager.OnTweenOverAction += OnTool2Back;
                    }
                    BlockLayer.Remove();
                });
            });
        }
    }

    // 螺丝刀1回到初始位置
    private void OnTool1Back(UGUIDrag drager)
    {
        // Unsubscribing first makes this handler run once.
        drager.OnTweenOverAction -= OnTool1Back;
        Level19PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        drager.gameObject.SetActive(false);
        // Control passes to the cover tool, and the hint loops endlessly toward where the
        // screwdriver was hidden until OnOpenCover kills it.
        ToolCover.drager.enabled = true;
        handTip.gameObject.SetActive(true);
        handTip.DOLocalMove(drager.transform.localPosition, 1).SetLoops(-1);
    }

    // 螺丝刀2回到初始位置
    private void OnTool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool2Back;
        Level19PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        drager.gameObject.SetActive(false);
        // The DVD hint is swapped for the DVD button, and the hand pulses on it three times, then
        // returns to scale 0.8 and hides.
        dvdTip.gameObject.SetActive(false);
        btnDvd.gameObject.SetActive(true);
        handTip.gameObject.SetActive(true);
        handTip.localPosition = btnDvd.transform.localPosition;
        handTip.DOScale(Vector3.one, 1).SetLoops(3).OnComplete(() =>
        {
            handTip.localScale = Vector3.one * 0.8f;
            handTip.gameObject.SetActive(false);
        });
    }

    // 拉动外壳开关
    public void OnOpenCover(CollisionTriggerTool tool)
    {
        handTip.gameObject.SetActive(false);
        // The looping hint tweens started in OnTool1Back and WireComplete are killed here;
        // otherwise they would keep playing.
        handTip.DOKill(false);
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        tool.enabled = false;
        // dest is captured now because currentCollider is destroyed below, before the tween
        // callback runs.
        Transform dest = tool.currentCollider.transform;
        tool.transform.DOMove(dest.position, 0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/Click");
        Vector3 scale;
        Vector3 rotation;
        // First pull: the cover shrinks to half and spins 810° on Z (two and a quarter turns) with
        // a 70° tilt. Second pull: it returns to full size and 720°, so it ends upright.
        if (m_coverCount == 0)
        {
            scale = Vector3.one * 0.5f;
            rotation = new Vector3(70, 0, 810);
            spark.Play();
        }
        else
        {
            scale = Vector3.one;
            rotation = new Vector3(0, 0, 720);
        }
        // Both tweens wait 1 s, starting 0.5 s after the move has ended, and run 1.5 s, so the
        // callback fires about 2.5 s after the drop.
        tool.transform.DOScale(scale, 1.5f).SetDelay(1f).SetEase(Ease.InBack);

        tool.transform.DOLocalRotate(rotation, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1f).OnComplete(() =>
            {
                // m_coverCount is incremented only after this branch, so the test still sees the
                // count from before this pull.
                if (m_coverCount == 0)
                {
                    handTip.gameObject.SetActive(true);
                    handTip.localPosition = btnWire.transform.localPosition - new Vector3(20, 0);
                    handTip.DOScale(Vector3.one, 1).SetLoops(-1);
                }
                else
                {
                    // Loop bounds 1..4 reveal exactly screw1 to screw4 for the removal branch of
                    // OnHoverScrew.
                    tool.transform.SetParent(outside);
                    for (int i = 1; i < 5; i++)
                    {
                        container.Find("screw" + i).gameObject.SetActive(true);
                    }
                    container.Find("Tool1").gameObject.SetActive(true);
                }
                m_coverCount++;
                Level19PageManager.Instance.togetherParticle.transform.position = dest.position;
                Level19PageManager.Instance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                BlockLayer.Remove();
            });
        Destroy(tool.currentCollider);
    }

    // 点击线路开关
    public void OnButtonWire()
    {
        AudioManager.Instance.PlaySoundEffect("Level19/elecwire");
        handTip.gameObject.SetActive(false);
        // Kills the endless pulse started by the first cover pull and resets the hand to its 0.8
        // rest scale.
        handTip.DOKill(false);
        handTip.localScale = Vector3.one * 0.8f;
        wirePopupController = WirePopupController.Show("WirePopup");
        // The wire popup gets a reference back to this controller.
        wirePopupController.OnSetMainFrame(this);
        spark.Stop();
    }

    // Wire完成
    public void WireComplete()
    {
        // Makes the wire step one-time and arms the cover tool and its second drop target for the
        // second pull.
        btnWire.interactable = false;
        ToolCover.SetDragEnable(true);
        ToolCover.enabled = true;
        coverCollider2.gameObject.SetActive(true);
        handTip.gameObject.SetActive(true);
        // The hand loops from (0,-210) toward coverCollider2 until OnOpenCover kills it.
        handTip.localPosition = new Vector3(0, -210);
        handTip.DOLocalMove(coverCollider2.localPosition, 1f).SetLoops(-1);
    }

    // 开关DVD开合降按钮
    public void OnButtonDvd()
    {
        handTip.gameObject.SetActive(false);
        BlockLayer.Show("BlockLayer2");
        // The first press opens the tray, and the next closes it.
        m_dvdStatus = !m_dvdStatus;
        StartCoroutine(DVDOpen(m_dvdStatus));
    }

    // 开关DVD
    public IEnumerator DVDOpen(bool isOpen)
    {
        // Opening waits 0.5 s after the sound, then steps the frames dvd1→dvd2→dvd3 0.2 s apart
        // and reveals Tool2. Closing hides dvd2's Image child and runs the frames backwards, then
        // swaps the close button for the complete button.
        if (isOpen)
        {
            AudioManager.Instance.PlaySoundEffect("Level19/dvddriver");
            yield return new WaitForSeconds(0.5f);
            dvd1.enabled = false;
            dvd2.enabled = true;
            yield return new WaitForSeconds(0.2f);
            dvd2.enabled = false;
            dvd3.enabled = true;
            container.Find("Tool2").gameObject.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Level19/dvddriver2");
            dvd2.transform.Find("Image").gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            dvd3.enabled = false;
            dvd2.enabled = true;
            yield return new WaitForSeconds(0.2f);
            dvd2.enabled = false;
            dvd1.enabled = true;
            btnClose.gameObject.SetActive(false);
            btnComplete.gameObject.SetActive(true);
        }
        // The button stays disabled after either direction; OnHoverDvd re-enables it once the disc
        // is in, so the order is open, insert, close.
        btnDvd.interactable = false;
        BlockLayer.Remove();
    }

    // 拖动DVD
    public void OnHoverDvd(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        tool.enabled = false;
        Transform target = tool.drager.dragTarget;
        // The disc is lifted 100 above the slot, tilted 80° on X, reparented to dvd2, then lowered
        // by (30,100) in dvd2's local space.
        target.DOLocalMove(tool.currentCollider.transform.localPosition + new Vector3(0, 100), 0.5f).OnComplete(() =>
        {
            target.DOLocalRotate(new Vector3(80, 0, 0), 1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
                {
                    target.SetParent(dvd2.transform);
                    target.DOLocalMove(target.localPosition - new Vector3(30, 100), 1f);
                    btnDvd.interactable = true;
                    BlockLayer.Remove();

                    handTip.gameObject.SetActive(true);
                    handTip.DOScale(Vector3.one, 1).SetLoops(3).OnComplete(() =>
                    {
                        handTip.localScale = Vector3.one * 0.8f;
                        handTip.gameObject.SetActive(false);
                    });
                });
        });
    }

    //通过网址读取网络图片  
    private IEnumerator LoadTexture(string url, Image image, System.Action callBack = null)
    {
        WWW www = new WWW(url);

        yield return www;

        if (www.isDone)
        {
            if (image.sprite && !image.sprite.packed && image.sprite.texture)
            {
                DestroyImmediate(image.sprite.texture, false);
                DestroyImmediate(image.sprite, false);
            }

            Texture2D tex = www.textureNonReadable;
            image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
        }

        if (callBack != null)
        {
            callBack();
        }

        www.Dispose();
    }

    // 关闭
    public void OnBtnClose()
    {
        btnClose.enabled = false;
        // The listener is added before Close so it is in place when the popup's close event fires.
        onCloseEvent.AddListener(() =>
        {
            Level19PageManager.Instance.uiController.StartCoroutine(Level19PageManager.Instance.uiController.CheckComplete());
        });
        Close();
    }

    // 完成
    public void OnComplete()
    {
        btnComplete.enabled = false;
        StartCoroutine(Complete());
    }

    // 完成
    public IEnumerator Complete()
    {
        // After 1 s a particle burst plays at world (0,1,0) and STEP_1 is set; 1.5 s later input
        // is unblocked and the popup closes.
        yield return new WaitForSeconds(1f);
        Level19PageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
        Level19PageManager.Instance.quanpingsmallParticle.Play();
        Level19PageManager.Instance.STEP_1 = true;
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove();
        onCloseEvent.AddListener(() =>
        {
            Level19PageManager.Instance.uiController.StartCoroutine(Level19PageManager.Instance.uiController.CheckComplete());
        });
        Close();
    }

    // 加载prefab
    public static new MainFrameController Show(string name, Transform scaleCenter = null)
    {
        //加载预设   
        Transform t = Instantiate(Resources.Load<Transform>(name));
        // The prefab goes under the Canvas-tagged object's Middle_Anchor child. Scale and position
        // are reset because SetParent keeps world values by default.
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        Transform parent = canvas.transform.Find("Middle_Anchor");
        t.SetParent(parent);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
        BasePopUp pop = t.GetComponent<BasePopUp>();
        if (pop)
        {
            pop.scaleCenter = scaleCenter;
        }
        return t.GetComponent<MainFrameController>();
    }
}
