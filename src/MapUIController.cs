/*
 * Drives the level map: it greys out locked levels, marks unlocked ones, slides in the top
 * buttons, keeps the sound toggle in step with the saved setting, and sends a chosen level to the
 * loading scene. Level buttons pass a 0-based index, while UnlockManager.currentLv is 1-based.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapUIController : MonoBehaviour
{
    public Toggle btnSound;
    public RectTransform btnHome;
    public RectTransform btnMoregame;
    public RectTransform btnStore;
    public RectTransform circle;
    public RectTransform next;
    public Image[] lv;
    public RectTransform[] yes;

    public SpriteRenderer bg;
    public Image listBg;

    void Awake()
    {
        int unlockLv = UnlockManager.instance.GetUnlockMapLevel();
        // Six levels: indices from the unlocked count up to 5 are dimmed to half alpha and made
        // unclickable, e.g. 2 unlocked locks indices 2 to 5.
        for (int i = unlockLv; i < 6; i++)
        {
            lv[i].color = new Color(1, 1, 1, 0.5f);
            lv[i].GetComponent<Button>().enabled = false;
        }
    }

    public void Init()
    {
        bg.sprite = BasePageManager.loadedSprite["bg/mapbg.png"];
        listBg.sprite = BasePageManager.loadedSprite["bg/listbg.png"];

        int unlockLv = UnlockManager.instance.GetUnlockMapLevel();
        for (int i = 0; i < unlockLv; i++)
        {
            yes[i].gameObject.SetActive(true);
        }

        // currentLv is 1-based, hence the -1; the arrow sits at a fixed offset from that level's
        // parent.
        next.localPosition = lv[UnlockManager.currentLv - 1].transform.parent.localPosition + new Vector3(194, 33, 0);

        // With nothing completed yet, the newest unlocked level loses its mark; this indexes
        // unlockLv-1, so unlockLv must be at least 1.
        if (UnlockManager.instance.GetLvCompleteCount() == 0)
        {
            yes[unlockLv - 1].gameObject.SetActive(false);
        }
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.1f);

        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        (btnSound.transform as RectTransform).DOAnchorPosY(-50, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        btnStore.DOAnchorPosX(80, 0.3f).SetEase(Ease.OutBack).SetDelay(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);


        // A stored 0 means muted, so the toggle is on when sound is off.
        int mute = PlayerPrefs.GetInt("audio", 1);

        btnSound.isOn = (mute == 0);
        // Added after isOn is set, so the initial sync doesn't play the click or save the setting.
        btnSound.onValueChanged.AddListener(OnAudioChange);
    }

    void OnAudioChange(bool flag)
    {

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        btnSound.isOn = flag;
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }

    public void OnClickLevel(int level)
    {
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        circle.localPosition = lv[level].transform.parent.localPosition;
        circle.gameObject.SetActive(true);

        // The 0-based index becomes a 1-based level, e.g. index 2 becomes level 3 and later loads
        // Level16.
        StartCoroutine(gotoLevel(level + 1));
    }

    public IEnumerator gotoLevel(int level)
    {
        yield return new WaitForSeconds(1f);

        UnlockManager.currentLv = level;
        UnlockManager.instance.SaveCurrentlv();

        // LoadingPageManager reads this value to spawn the story overlay for currentLv.
        UnlockManager.loadingScenes = "level";
        SceneManager.LoadScene("LoadingPage");
    }
}
