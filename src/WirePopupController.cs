/*
 * Popup for a wire-joining task: three wires each have two loose line pieces and a pair of sparks,
 * and hovering a wire over its hole swaps the loose pieces for joined ones. After three joins the
 * close button gives way to a complete button. Closing or completing queues a callback on the
 * frame controller handed in through OnSetMainFrame, so that must be called before either button
 * is used.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WirePopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform lines;
    public Image bg;
    public Button btnClose;
    public Button btnComplete;
    public ParticleSystem[] spark;

    int m_count;
    MainFrameController mainFrame;

    protected override void OnStart()
    {
        base.OnStart();

        bg.sprite = loadedSprite["bg/popbg1.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Waits a frame so the popup's children are ready before the sparks and hand hint start.
        yield return new WaitForEndOfFrame();

        // Two sparks per wire, six in total; spark must hold at least six entries.
        for (int i = 0; i < 6; i++)
        {
            spark[i].Play();
        }

        if (handTip)
        {
            handTip.gameObject.SetActive(true);
            // Loops without end while the popup exists.
            handTip.DOAnchorPosX(108, 1f).SetLoops(-1);
        }
    }

    public void OnWireHoverHole(int wireIndex)
    {
        if (lines.Find("line" + wireIndex + "_1") == null)
            return;
        lines.Find(wireIndex + "_1").gameObject.SetActive(true);
        lines.Find(wireIndex + "_2").gameObject.SetActive(true);

        // Sparks are stored in pairs per wire, e.g. wire 2 stops indices 2 and 3.
        spark[(wireIndex - 1) * 2].Stop();
        spark[(wireIndex - 1) * 2 + 1].Stop();

        Destroy(lines.Find("line" + wireIndex + "_1").gameObject);
        Destroy(lines.Find("line" + wireIndex + "_2").gameObject);

        AudioManager.Instance.PlaySoundEffect("Tool/Welding");

        // Destroy takes effect at the end of the frame, so the line piece is still found here for
        // its position.
        Level19PageManager.Instance.togetherParticle.transform.position = lines.Find("line" + wireIndex + "_1").position;
        Level19PageManager.Instance.togetherParticle.Play();


        m_count++;

        // A wire already joined has no "line" child left and returns above, so each wire counts
        // once toward the three.
        if (m_count == 3)
        {
            btnClose.gameObject.SetActive(false);
            btnComplete.gameObject.SetActive(true);
        }
    }

    public void OnSetMainFrame(MainFrameController frame)
    {
        mainFrame = frame;
    }

    public void OnBtnClose()
    {
        // Disabled so further clicks can't queue the close callback again.
        btnClose.enabled = false;

        for (int i = 0; i < 6; i++)
        {
            spark[i].Stop();
        }

        // Runs once Close has finished; mainFrame must be set by then.
        onCloseEvent.AddListener(delegate
        {
            mainFrame.spark.Play();
        });

        Close();
    }

    public void OnComplete()
    {
        btnComplete.enabled = false;
        StartCoroutine(Complete());
    }

    IEnumerator Complete()
    {
        // Blocks input for the two seconds of effects that follow.
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(0.5f);

        Level19PageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
        Level19PageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");

        yield return new WaitForSeconds(1.5f);

        BlockLayer.Remove();

        // The frame controller is told the wiring is done only after the popup has closed.
        onCloseEvent.AddListener(delegate
        {
            mainFrame.WireComplete();
        });

        Close();
    }

    public static WirePopupController Show(string name, Transform scaleCenter = null)
    {
        Transform t = Instantiate(Resources.Load<Transform>(name));
        // Needs an object tagged Canvas with a Middle_Anchor child; the popup is reset to unit
        // scale at that anchor's centre.
        var canvas = GameObject.FindGameObjectWithTag("Canvas");
        var parent = canvas.transform.Find("Middle_Anchor");

        t.SetParent(parent);

        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;

        var popUp = t.GetComponent<BasePopUp>();
        if (popUp)
            popUp.scaleCenter = scaleCenter;

        return t.GetComponent<WirePopupController>();
    }
}
