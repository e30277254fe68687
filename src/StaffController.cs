/*
 * Runs a staff-assembly popup: after a delay, every part under topParts animates down to the
 * same-named point under bottomPartsPoints with dragging disabled, then dragging is re-enabled and
 * a looping hand hint appears. When a dragged part hits a target, OnPartHover snaps and spins it
 * into place, moves it under topParts and reorders the placed parts by name. Once the number of
 * placed parts equals the number of bottom points, the complete button replaces the close button.
 * Complete sets STEP_6, disables the staff button and closes, after which the UI controller checks
 * overall completion.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StaffController : BasePopUp
{
    [Space]
    public Transform topPartsPoints;
    public Transform topParts;
    public Transform bottomPartsPoints;
    public Image bg;
    public Image line;
    public Button btnClose;
    public Button btnComplete;

    private int m_Count;
    public RectTransform handTip;

    /// <summary>
    /// Every part recorded during Init; Sort orders this list and uses it to set sibling positions.
    /// </summary>
    private List<Transform> m_Childs = new List<Transform>();

    protected override void OnStart()
    {
        base.OnStart();

        bg.sprite = loadedSprite["instrument/bg.png"];
        line.sprite = loadedSprite["instrument/line.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        yield return new WaitForSeconds(2f);
        AudioManager.Instance.PlaySoundEffect("Level17/tablature");
        AudioManager.Instance.PlaySoundEffect("Tool/GlassCrackCrunch");

        //归位，并关闭拖拽
        for (int i = 0; i < topParts.childCount; i++)
        {
            Transform topPart = topParts.GetChild(i);
            // Each part needs a same-named child under bottomPartsPoints, otherwise dest is null
            // and the tweens throw.
            Transform dest = bottomPartsPoints.Find(topPart.name);
            topPart.DOLocalMove(dest.localPosition, 2f).SetEase(Ease.InOutQuart);
            topPart.DOScale(dest.localScale, 2f);
            topPart.DOLocalRotate(dest.localEulerAngles, 2f, RotateMode.FastBeyond360);
            topPart.GetComponent<UGUIDrag>().enabled = false;
            m_Childs.Add(topPart);
        }

        yield return new WaitForSeconds(2f);

        //打开拖拽
        for (int i = 0; i < topParts.childCount; i++)
        {
            Transform topPart = topParts.GetChild(i);
            topPart.GetComponent<UGUIDrag>().enabled = true;
        }

        if (handTip)
        {
            handTip.gameObject.SetActive(true);
            // The hint moves to (5, 200) over 2 s and restarts forever, because -1 means infinite
            // loops.
            handTip.DOAnchorPos(new Vector2(5, 200), 2f).SetLoops(-1);
        }
    }

    /// <summary>
    /// Called when a dragged part's trigger touches its target. The part moves onto the target in
    /// 0.5 s, grows to 1.2 over the next 0.5 s, then shrinks back to 1 while spinning two extra
    /// full turns over 1.5 s, ending at the target's angle.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool)
    {
        Transform part = tool.transform;
        Transform dest = tool.currentCollider.transform;

        part.DOMove(dest.position, 0.5f);

        part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/Click");
        part.DOScale(Vector3.one, 1.5f).SetDelay(1f).SetEase(Ease.InBack);
        part.DOLocalRotate(dest.localEulerAngles + new Vector3(0f, 0f, 720f), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1f).OnComplete(delegate
        {
            part.SetParent(topParts);
            Sort();

            if (part.Find("Image"))
            {
                part.Find("Image").gameObject.SetActive(true);
            }

            Level17PageManager.Instance.togetherParticle.transform.position = dest.position;
            Level17PageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            m_Count++;
            // Completion is measured against the number of bottom points, so every point must
            // receive exactly one part.
            if (m_Count == bottomPartsPoints.childCount)
            {
                btnClose.gameObject.SetActive(false);
                btnComplete.gameObject.SetActive(true);
            }
        });

        // Removing the collider, drag and trigger components right away stops the part from being
        // dragged or triggering again while its tweens run.
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
        Destroy(tool);
    }

    /// <summary>
    /// Sorts by name with string.Compare, so "10" comes before "2". Only parts already under
    /// topParts get a sibling index, taken from their place in the sorted list; with names a, c, b
    /// the order becomes a, b, c at indices 0, 1, 2.
    /// </summary>
    private void Sort()
    {
        m_Childs.Sort(delegate (Transform x, Transform y)
        {
            return string.Compare(x.name, y.name);
        });

        for (int i = 0; i < m_Childs.Count; i++)
        {
            if (m_Childs[i].parent == topParts)
            {
                m_Childs[i].SetSiblingIndex(i);
            }
        }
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

    IEnumerator Complete()
    {
        // The block layer covers the 1.5 s celebration and is removed before the popup closes.
        BlockLayer.Show("BlockLayer2");

        Level17PageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
        Level17PageManager.Instance.quanpingsmallParticle.Play();
        Level17PageManager.Instance.STEP_6 = true;
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        Level17PageManager.Instance.uiController.btnStaff.GetComponent<Button>().interactable = false;

        yield return new WaitForSeconds(1.5f);

        AudioManager.Instance.PlaySoundEffect("Level17/tablature2");
        BlockLayer.Remove();

        // Added before Close so the completion check runs once the popup has closed.
        onCloseEvent.AddListener(delegate
        {
            Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.CheckComplete());
        });

        Close();
    }

    /// <summary>
    /// 显示
    /// </summary>
    public static new StaffController Show(string name, Transform scaleCenter = null)
    {
        // Same setup as the other popups: the prefab is instantiated under the tagged canvas's
        // "Middle_Anchor", then its scale and position are reset.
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

        return res.GetComponent<StaffController>();
    }
}
