using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's repair popup opened under "Middle_Anchor": Close leaves it, Complete marks the
/// level's step done; either way, once the popup has closed, the level checks what is left.
/// </summary>
public abstract class StepPopUp<T> : BasePopUp where T : StepPopUp<T>
{
    [Space]
    public Button btnClose;
    public Button btnComplete;

    protected abstract GamePageManager page { get; }

    protected abstract void SetStep();

    protected abstract void CheckComplete();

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
        BlockLayer.Show("BlockLayer2");
        page.quanpingsmallParticle.transform.position = Vector3.up;
        page.quanpingsmallParticle.Play();
        SetStep();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove();
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        CheckComplete();
    }

    public static new T Show(string name, Transform scaleCenter = null)
    {
        T popup = Show<T>(name, scaleCenter);
        popup.transform.SetParent(popup.transform.parent.Find("Middle_Anchor"));
        popup.transform.localScale = Vector3.one;
        popup.transform.localPosition = Vector3.zero;
        return popup;
    }
}
