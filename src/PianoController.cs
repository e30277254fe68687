/*
 * Runs a piano restoration popup: the player drags tools to fade out three cracks and three
 * scratches, then picks one of eight paint finishes for the piano. Each hover callback fades the
 * touched overlay and, once it is nearly transparent, destroys that overlay and counts it. After
 * the third removal of a kind, the tool's return-tween handler hides that tool and calls
 * CheckShowPaint, which reveals the paint list only when both counts are three. ChangePaint
 * applies the chosen image to this popup and to the scene's piano, and Complete copies it to the
 * view controller before closing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PianoController : BasePopUp
{
    [Space]
    public ScribbleCleanTool tool1;
    public BaseTool tool3;
    public BaseTool tool4;
    public Button btnClose;
    public Button btnComplete;

    public Image bg;
    public Image piano;
    public Image dust;
    public RectTransform scrollview;
    public RectTransform content;
    public Button[] paint;

    /// <summary>
    /// Public progress values that only grow, by 0.0055 on each hover call; nothing here reads them
    /// back.
    /// </summary>
    public float crackCompleteRate;
    public float scratchCompleteRate;

    /// <summary>
    /// Counts overlays removed so far; the value 3 triggers the tool's exit handler and, with the
    /// other count, the paint list.
    /// </summary>
    private int m_crackCount;
    private int m_scratchCount;
    /// <summary>
    /// 1-based number of the selected paint; 0 means nothing has been chosen yet, so there is no
    /// previous highlight to clear.
    /// </summary>
    private int m_PaintIndex;

    protected override void OnStart()
    {
        base.OnStart();

        bg.sprite = loadedSprite["instrument/bg.png"];
        piano.sprite = loadedSprite["instrument/piano.png"];
        dust.sprite = loadedSprite["instrument/dust.png"];

        // Icons load in the background, so the paint buttons may briefly show their prefab
        // sprites.
        StartCoroutine(LoadPaintTextures());
    }

    protected override void OnShow()
    {
        base.OnShow();
    }


    public void ToolProcessStart(int toolIndex)
    {
        Level17PageManager.Instance.uiController.ToolProcessStart(toolIndex);
    }


    public void ToolProcessEnd()
    {
        if (Level17PageManager.Instance)
        {
            Level17PageManager.Instance.uiController.ToolProcessEnd();
        }
    }

    /// <summary>
    /// Called repeatedly while the crack tool touches a crack; the Image is taken from the
    /// collider's parent chain. If the image starts at alpha 1, it drops 0.015 per call and passes
    /// the 0.02 threshold after about 66 calls.
    /// </summary>
    public void OnHoverCrack(CollisionTriggerTool tool)
    {
        Image image = tool.currentCollider.transform.GetComponentInParent<Image>();
        Color color = image.color;
        color.a -= 0.015f;
        image.color = color;

        crackCompleteRate += 0.0055f;
        if (color.a <= 0.02f)
        {
            Level17PageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            Level17PageManager.Instance.togetherParticle.Play();

            // Destroying the collider object stops further hovers on this crack, so each crack is
            // counted only once.
            Destroy(tool.currentCollider.gameObject);

            m_crackCount++;
            if (m_crackCount == 3)
            {
                // Removing before adding keeps exactly one subscription of the handler on the drag
                // component.
                tool.drager.OnTweenOverAction -= OnTool1Back;
                tool.drager.OnTweenOverAction += OnTool1Back;
            }
        }
    }

    private void OnTool1Back(UGUIDrag drager)
    {
        // The handler unsubscribes itself so later return tweens of the same drag component do not
        // run it again.
        drager.OnTweenOverAction -= OnTool1Back;
        drager.gameObject.SetActive(false);
        Level17PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");

        CheckShowPaint();
    }

    public void OnHoverScratch(CollisionTriggerTool tool)
    {
        Image image = tool.currentCollider.transform.GetComponentInParent<Image>();
        Color color = image.color;
        color.a -= 0.015f;
        image.color = color;

        scratchCompleteRate += 0.0055f;
        if (color.a <= 0.02f)
        {
            Level17PageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            Level17PageManager.Instance.togetherParticle.Play();

            Destroy(tool.currentCollider.gameObject);

            m_scratchCount++;
            if (m_scratchCount == 3)
            {
                tool.drager.OnTweenOverAction -= OnTool2Back;
                tool.drager.OnTweenOverAction += OnTool2Back;
            }
        }
    }

    private void OnTool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool2Back;
        drager.gameObject.SetActive(false);
        Level17PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");

        CheckShowPaint();
    }

    /// <summary>
    /// Reached from both tool-return handlers; only the second of them finds both counts at 3 and
    /// shows the paint list.
    /// </summary>
    private void CheckShowPaint()
    {
        if (m_scratchCount == 3 && m_crackCount == 3)
        {
            AudioManager.Instance.PlaySoundEffect("Level17/pianobrush");
            // The list first jumps to y 550 in 0.1 s; after the scroll view is enabled it waits 1
            // s and slides back to y 0 over 1 s.
            content.DOAnchorPosY(550f, 0.1f).SetEase(Ease.InBack).OnComplete(delegate
            {
                scrollview.gameObject.SetActive(true);
                content.DOAnchorPosY(0f, 1f).SetDelay(1f);
            });
        }
    }

    /// <summary>
    /// The index is 1-based, matching the icon and image file names, so paint[index - 1] is its
    /// button. Picking 3 and then 5 hides the "select" child beside button 2 and shows the one
    /// beside button 4.
    /// </summary>
    public void ChangePaint(int index)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common2");

        if (m_PaintIndex > 0)
        {
            paint[m_PaintIndex - 1].transform.parent.Find("select").gameObject.SetActive(false);
        }

        paint[index - 1].transform.parent.Find("select").gameObject.SetActive(true);

        m_PaintIndex = index;
        string filePath = ResManager.streamingAssetPath + "instrument/paint/piano/" + index + ".png";
        // STEP_4 makes the first choice a one-time event: the dust is hidden and the complete
        // button replaces the close button. Later choices only swap the image.
        if (!Level17PageManager.Instance.STEP_4)
        {
            Level17PageManager.Instance.quanpingParticle.Play();
            Level17PageManager.Instance.STEP_4 = true;
            btnClose.gameObject.SetActive(false);
            btnComplete.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            dust.gameObject.SetActive(false);
            AudioManager.Instance.PlaySoundEffect("Level17/pianobrush2");
        }

        StartCoroutine(LoadTexture(filePath, piano));
        StartCoroutine(LoadTexture(filePath, Level17PageManager.Instance.uiController.piano.GetComponent<Image>()));
    }

    public void OnBtnClose()
    {
        btnClose.enabled = false;
        Close();
    }

    public void OnComplete()
    {
        btnComplete.enabled = false;
        StartCoroutine(Complete());
    }

    /// <summary>
    /// Waits for the request, then builds a center-pivoted sprite at 100 pixels per unit from the
    /// whole texture and assigns it to the image. The callback runs afterwards, and the request is
    /// disposed at the end.
    /// </summary>
    private IEnumerator LoadTexture(string url, Image image, System.Action callBack = null)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            Texture2D tex2d = www.textureNonReadable;

            image.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one * 0.5f, 100f);
        }
        if (callBack != null) callBack();

        www.Dispose();
    }

    /// <summary>
    /// Loads icons 1 to 8 one after another into paint[0] to paint[7], so the array needs at least
    /// eight buttons. The callback, if given, runs once per icon rather than once at the end.
    /// </summary>
    private IEnumerator LoadPaintTextures(System.Action callBack = null)
    {
        for (int i = 1; i <= 8; i++)
        {
            string path = ResManager.streamingAssetPath + "instrument/paint/piano/icon/" + i + ".png";

            WWW www = new WWW(path);
            yield return www;
            if (www.isDone)
            {
                if (paint[i - 1].image.sprite && paint[i - 1].image.sprite.texture)
                {
                    // The old sprite and its texture are destroyed before replacement so each
                    // reload does not leave the previous ones in memory.
                    DestroyImmediate(paint[i - 1].image.sprite.texture, false);
                    DestroyImmediate(paint[i - 1].image.sprite, false);
                }

                Texture2D tex2d = www.textureNonReadable;
                paint[i - 1].image.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one * 0.5f, 100f);
                // Each button is resized to the icon's pixel size.
                paint[i - 1].GetComponent<RectTransform>().sizeDelta = new Vector2(tex2d.width, tex2d.height);
            }
            if (callBack != null) callBack();

            www.Dispose();
        }
    }

    public IEnumerator Complete()
    {
        yield return new WaitForSeconds(1f);
        Level17PageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
        Level17PageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");

        yield return new WaitForSeconds(1.5f);

        // Uses the last chosen paint number; after ChangePaint this is at least 1.
        string filePath = ResManager.streamingAssetPath + "instrument/paint/piano/" + m_PaintIndex + ".png";
        Level17PageManager.Instance.viewController.StartCoroutine(Level17PageManager.Instance.viewController.LoadTexture(filePath, Level17PageManager.Instance.viewController.piano));

        BlockLayer.Remove();

        // The listener is added before Close so that, once the popup closes, the piano button is
        // hidden and the UI controller checks whether the level is finished.
        onCloseEvent.AddListener(delegate
        {
            Level17PageManager.Instance.uiController.btnPiano.gameObject.SetActive(false);

            Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.CheckComplete());
        });

        Close();
    }

    /// <summary>
    /// 显示
    /// </summary>
    public static new PianoController Show(string name, Transform scaleCenter = null)
    {
        // The prefab is loaded from Resources by name and placed under "Middle_Anchor" of the
        // object tagged "Canvas"; both must exist or this throws. The scale and local position are
        // reset after parenting so the popup sits centered at its own size.
        Transform res = Instantiate<Transform>(Resources.Load<Transform>(name));

        GameObject rootCanvasobj = GameObject.FindGameObjectWithTag("Canvas");
        Transform middleAnchor = rootCanvasobj.transform.Find("Middle_Anchor");
        res.SetParent(middleAnchor);

        res.localScale = Vector3.one;
        res.localPosition = Vector3.zero;

        BasePopUp ctrl = res.GetComponent<BasePopUp>();
        if (ctrl)
        {
            ctrl.scaleCenter = scaleCenter;
        }

        return res.GetComponent<PianoController>();
    }
}
