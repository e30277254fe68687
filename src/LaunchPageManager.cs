/*
 * Runs the launch scene as a single Start coroutine. It fixes the frame rate, disables multitouch,
 * and copies the in-app purchase ids for the current store into UnlockManager's static fields. It
 * then initialises UnlockManager, applies the saved audio setting and the background volume, and
 * requests the unlock state. After about 5 s in total it loads HomePage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaunchPageManager : MonoBehaviour
{
    [Header("ios iap id")]
    public string ios_full_version = string.Empty;
    public string ios_all_content = string.Empty;
    public string ios_all_level = string.Empty;
    public string ios_no_ads = string.Empty;
    [Header("google play iap id")]
    public string gp_full_version = string.Empty;
    public string gp_all_content = string.Empty;
    public string gp_all_level = string.Empty;
    public string gp_no_ads = string.Empty;
    [Header("amazon iap id")]
    public string amazon_full_version = string.Empty;
    public string amazon_all_content = string.Empty;
    public string amazon_all_level = string.Empty;
    public string amazon_no_ads = string.Empty;

    [Header("Other")]
    [Range(0.1f, 1f)]
    public float bgVolume = 1;

    IEnumerator Start ()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        // The iOS ids are the default; on Android they are replaced below, before Init hands
        // them to the store.
        UnlockManager.full_version = ios_full_version.Trim();
        UnlockManager.all_content = ios_all_content.Trim();
        UnlockManager.all_level = ios_all_level.Trim();
        UnlockManager.no_ads = ios_no_ads.Trim();

        // On Android the plugin's static platformCode chooses the id set: the value 32 selects the
        // gp_ ids, and any other value selects the amazon_ ids.
        if(Application.platform == RuntimePlatform.Android)
        {
            int platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            if(platformCode == 32)
            {
                UnlockManager.full_version = gp_full_version.Trim();
                UnlockManager.all_content = gp_all_content.Trim();
                UnlockManager.all_level = gp_all_level.Trim();
                UnlockManager.no_ads = gp_no_ads.Trim();
            }
            else
            {
                UnlockManager.full_version = amazon_full_version.Trim();
                UnlockManager.all_content = amazon_all_content.Trim();
                UnlockManager.all_level = amazon_all_level.Trim();
                UnlockManager.no_ads = amazon_no_ads.Trim();
            }
        }

        // Init runs only after all four ids have been assigned for this platform.
        UnlockManager.instance.Init();

        yield return new WaitForSeconds(0.12f);

        // The stored int becomes the listener volume directly, so 0 mutes and the default of 1
        // means full volume.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        AudioManager.Instance.bgMusicVolume = bgVolume;

        UnlockManager.instance.GetUnlockAllContent();

        // Together with the earlier 0.12 s wait, HomePage loads about 5.02 s after Start begins.
        yield return new WaitForSeconds(4.9f);

        SceneManager.LoadScene("HomePage");
    }
}
