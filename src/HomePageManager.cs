/*
 * Builds and runs the home screen. Init sets the background from the preloaded sprites, hides the
 * play button and places the store and rate buttons for the screen's aspect ratio. Once the
 * loading overlay is removed, the ShowAnim coroutine plays music, animates the logo and pops the
 * play button in, and only then makes it tappable. Pressing play leads to LoadingPage with
 * StoryPage as the target, and Escape asks for confirmation before quitting.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomePageManager : GamePageManager
{
    [Space]
    public Animator logoAnimator;
    public Image btnPlay;
    public SpriteRenderer bg;
    public RectTransform btnStore;
    public RectTransform btnRateus;
    public string privacyUrl;

    protected override void Init()
    {
        bg.sprite = loadedSprite["bg/homebg.jpg"];

        // The play button starts at zero scale with its Button disabled, so it cannot be pressed
        // before ShowAnim finishes scaling it to full size.
        btnPlay.transform.localScale = Vector3.zero;
        btnPlay.GetComponent<Button>().enabled = false;

		// Example: 1080/1920 = 0.5625 takes the else branch (y = 180), while 1536/2048 = 0.75
		// gives y = 160.
		float ratio = (float)Screen.width / Screen.height;
		if (ratio > 0.7f)
		{
			btnStore.DOAnchorPosY((110f + 50f), 0.1f);
			btnRateus.DOAnchorPosY((110f + 50f), 0.1f);
		}
		else
		{
			btnStore.DOAnchorPosY((130f + 50f), 0.1f);
			btnRateus.DOAnchorPosY((130f + 50f), 0.1f);
		}
    }

    protected override void OnLoadingRemoved()
    {
        // The second argument is true only when ads have not been removed by purchase.
        ModuleManager.Instance.EnterModule("salon2.0_cover", !PluginManager.Instance.IsAdRemovedByIAP);
        AudioManager.Instance.bgMusicVolume = 0.5f;

        StartCoroutine(ShowAnim());
    }

    IEnumerator ShowAnim()
    {
        yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlayMusic("Home/Girlfriends Guide to Breakup");

        // The logo slides to local y = -265 over one second while the coroutine continues without
        // waiting for it.
        logoAnimator.transform.DOLocalMoveY(-230f - 35, 1f).OnComplete(() => 
        {
        });

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.25f);

        logoAnimator.Play("1");

        yield return new WaitForSeconds(0.5f);

        // The coroutine waits for the OutBack pop-in to complete before enabling the Button.
        yield return btnPlay.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        btnPlay.GetComponent<Button>().enabled = true;

        yield return new WaitForSeconds(1.5f);

        // This runs about 3.75 s after the coroutine starts (1 + 0.25 + 0.5 + 0.5 + 1.5), plus two
        // frames.
        AudioManager.Instance.PlayMusic("Home/Exboyfriend's Revenge", 1f, false, true);
    }

    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common2");

        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();

        StartCoroutine(GotoNext());
    }

    IEnumerator GotoNext()
    {
        // The one-second delay lets the click sound and particles play before the scene changes.
        yield return new WaitForSeconds(1);
        // The target is stored in a static field, so it survives the switch to LoadingPage.
        UnlockManager.loadingScenes = "StoryPage";
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingPage");
    }

    // 重置
    public void OnClickReset()
    {
       
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
    }

    public void OnClickPrivacy()
    {
        Application.OpenURL(privacyUrl);
    }

    void OnDisable()
    {
    }

    void Update()
    {
        // Escape is ignored while a Loading3 instance exists, and the null check on the confirm
        // popup prevents a second one from opening.
        if (Loading3.Instance == null && Input.GetKeyDown(KeyCode.Escape))
        {
            if (ConfirmPopUpController.instance == null)
            {
                ConfirmPopUpController alert = ConfirmPopUpController.CreateAlert();
                alert.Show(ConfirmPopUpController.PopupType.Quit_Game, (result) => 
                {
                    // The game quits only when the user confirms; a negative answer just closes
                    // the dialog.
                    if (result)
                    {
                        PluginManager.Instance.QuitGame();
                    }
                });
            }
        }
    }
}
