/*
 * Runs a phone-call popup that rings, shows a drag target with a sliding hint hand, and waits for
 * the phone to be dropped on a tool. OnHoverTool1 hides the contact panel and, 0.1 s later, sends
 * the drag back with Tool1Back hooked on its tween-over event. Tool1Back starts Complete, which
 * plays the level's particle, stops the ring, waits 1.5 s, queues the story animation on the close
 * event and closes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PhoneController : BasePopUp
{
    public Image bg;
    public Image frame;
    public RectTransform point;
    public RectTransform phoneto;
    public RectTransform phone;
    public RectTransform handTip;
    private int m_laceIndex = 1;

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["bg/phonebg.png"];
        frame.sprite = loadedSprite["bg/facetimeframe.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // The ring starts 0.5 s after OnShow, loops, and is stopped by the same path in Complete.
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlayMusic("Tool/phone ring", 1, true);

        point.gameObject.SetActive(true);
        phoneto.gameObject.SetActive(true);
        phone.Find("Image").gameObject.SetActive(true);
        phone.Find("Image1").gameObject.SetActive(false);
        phone.GetComponent<UGUIDrag>().enabled = true;
        handTip.gameObject.SetActive(true);
        // The hand slides to x 254 over 1 s three times, about 3 s in all, then hides itself
        // unless HideHandTip kills it first.
        handTip.DOLocalMoveX(254f, 1f).SetLoops(3).OnComplete(()=>{
            handTip.gameObject.SetActive(false);
        });

    }

    public void HideHandTip()
    {
        // DOKill without completing skips the OnComplete above, so the hand is hidden here
        // directly.
        handTip.DOKill();
        handTip.gameObject.SetActive(false);
    }

    public void SetPhoneObject(bool isAaron, bool isDelia, bool isPhoebe, bool isLisa)
    {
        // Find returns null for a missing name, so all four children must exist under phoneto.
        phoneto.Find("aaron").gameObject.SetActive(isAaron);
        phoneto.Find("delia").gameObject.SetActive(isDelia);
        phoneto.Find("phoebe").gameObject.SetActive(isPhoebe);
        phoneto.Find("lisa").gameObject.SetActive(isLisa);
    }

    public void OnHoverTool1(CollisionTriggerTool tool)
    {
        tool.enabled = false;
        tool.SetDragEnable(false);

        phoneto.gameObject.SetActive(false);

        StartCoroutine(OnHoverTool1Back(tool));
    }

    void Tool1Back(UGUIDrag drager)
    {
        // Unsubscribing here makes the handler run once per registration, so later drags do not
        // start Complete again.
        drager.OnTweenOverAction -= Tool1Back;
        point.gameObject.SetActive(false);
        StartCoroutine(Complete());
    }

    IEnumerator OnHoverTool1Back(CollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(.1f);
        BlockLayer.Show("BlockLayer2");
        // Removing before adding keeps exactly one Tool1Back registration even if this coroutine
        // runs more than once.
        tool.drager.OnTweenOverAction -= Tool1Back;
        tool.drager.OnTweenOverAction += Tool1Back;
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
    }

    IEnumerator Complete()
    {
        if (Level19PageManager.Instance)
        {
            Level19PageManager.Instance.quanpingParticle.Play();
        }
        else if (Level14PageManager.Instance)
        {
            Level14PageManager.Instance.quanpingParticle.Play();
        }
        AudioManager.Instance.StopMusicByPath("Tool/phone ring");
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove(0);
        // The listener is added before Close is called; Level19 is checked before Level14, as in
        // the particle choice above.
        onCloseEvent.AddListener(() =>
        {
            if (Level19PageManager.Instance)
            {
                Level19PageManager.Instance.storyController.StartCoroutine(Level19PageManager.Instance.storyController.ShowAnim());
            }
            else if (Level14PageManager.Instance)
            {
                Level14PageManager.Instance.storyController.StartCoroutine(Level14PageManager.Instance.storyController.ShowAnim());
            }
        });
        Close();
    }
}
