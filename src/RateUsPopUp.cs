/*
 * Two-stage rating popup: contain1 shows first, and OnPopUpSecond swaps it for contain2.
 * OnClickRateUs saves that the player rated, calls the SDK's rateUs and closes half a second
 * later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RateUsPopUp : BasePopUp
{
    public Image bg1;
    public Image bg2;
    public Image btnRateus1;
    public Image btnRateus2;
    public Image btnWhy;
    public Image btnNotNow;
    public Image text1;
    public Image text2;

    public RectTransform contain1;
    public RectTransform contain2;

    protected override void OnStart()
    {
        base.OnStart();
        bg1.sprite = loadedSprite["comm/rate/RateBg.png"];
        bg2.sprite = loadedSprite["comm/rate/RateBg.png"];
        btnRateus1.sprite = loadedSprite["comm/rate/BtnRate.png"];
        btnRateus2.sprite = loadedSprite["comm/rate/BtnRate.png"];
        btnNotNow.sprite = loadedSprite["comm/rate/BtnNotNow.png"];
        btnWhy.sprite = loadedSprite["comm/rate/BtnWhy.png"];
        text1.sprite = loadedSprite["comm/rate/RateText1.png"];
        text2.sprite = loadedSprite["comm/rate/RateText2.png"];
    }

    /// <summary>
    /// The first tap disables the popup, so the enabled check ignores any later tap.
    /// </summary>
    public void OnClickRateUs()
    {
        if (enabled)
        {
            enabled = false;
            // The flag is saved before the SDK call, so it is kept even if that call never returns
            // to the game.
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
            // Disabling the component does not stop coroutines, so AutoClose still runs.
            StartCoroutine(AutoClose());
        }
    }

    public void OnPopUpSecond()
    {
        // contain1 shrinks over 0.7 s after 0.2 s, then contain2 grows with the same delay and
        // length, so the swap takes about 1.8 s.
        contain1.DOScale(Vector3.zero, .7f).SetEase(Ease.OutQuart).SetDelay(.2f).OnComplete(() =>
        {
            contain2.DOScale(Vector3.one, .7f).SetEase(Ease.OutQuart).SetDelay(.2f);
        });
    }

    public IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(.5f);
        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
