/*
 * Shows a story card between scenes and then loads the target scene behind it. A caller sets
 * nextScene, delay and isAutoLoad, then runs ShowLoading on this component. When the typing tween
 * completes, its callback raises OnLoadStart and, with isAutoLoad, starts LoadScene, which starts
 * RemoveLoading once the scene is done. The object is kept across the scene switch so these
 * coroutines keep running, and it destroys itself at the end.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading2 : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each new copy in Awake, so it points at the most recently awoken overlay.
    /// </summary>
    public static Loading2 Instance;

    public CanvasGroup group;
    public float delay;
    public float tweenTime = 0.5f;
    private float storyTime;
    public string nextScene;
    private string musicPath;
    private string story;
    private string titleText;
    public Text text0;
    public Text text1;
    public Text text2;
    public Text text3;
    public Text text4;
    public Text title;

    public bool isAutoLoad;

    public event Action OnLoadStart;

    public event Action OnLoading;

    public event Action OnLoadEnd;

    public event Action OnRemoved;

    /// <summary>
    /// Non-null only while LoadScene waits on the load; Update reads it both to log progress and to
    /// pick its branch.
    /// </summary>
    private AsyncOperation m_ao;
    public AsyncOperation asyncOperation
    {
        get
        {
            return m_ao;
        }
    }

    private void Awake()
    {
        Instance = this;
        // Without this the overlay would be unloaded with the old scene, stopping LoadScene midway
        // and never fading out.
        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator ShowLoading()
    {
        // Each level name picks its heading, story line, typing duration in seconds and music
        // clip; a name that matches none keeps whatever these fields held before.
        if (nextScene == "Level14")
        {
            titleText = "Rule No.14:";

            story = "Want to date a girl? Ask her BFFs!";
            storyTime = 5;
            musicPath = "Map/LV.1";

        }
        else if (nextScene == "Level15")
        {
            titleText = "Rule No.15:";

            story = "Nothing can ruin a perfect dinner... except maybe blackmail.";
            storyTime = 7;
            musicPath = "Map/LV.2";
        }
        else if (nextScene == "Level16")
        {
            titleText = "Rule No.16:";

            story = "Soccer Team Prank?";
            storyTime = 3;
            musicPath = "Map/LV.3";
        }
        else if (nextScene == "Level17")
        {
            titleText = "Rule No.17:";

            story = "Bad things never end.";
            storyTime = 4;
            musicPath = "Map/LV.4";
        }
        else if (nextScene == "Level18")
        {
            titleText = "Rule No.18:";

            story = "Music makes everything better.";
            storyTime = 4;
            musicPath = "Map/LV.5";
        }
        else if (nextScene == "Level19")
        {
            titleText = "Rule No.19:";

            story = "Detective BFF Time!";
            storyTime = 4;
            musicPath = "Map/LV.6";
        }
        else if (nextScene == "End")
        {
            story = string.Empty;
            storyTime = 17;
        }

        // Starts hidden so the fade below goes from 0 to 1 after the delay.
        group.alpha = 0;
        yield return new WaitForSeconds(delay);

        if (nextScene != "End")
        {
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.PlayMusic(musicPath);
            title.text = titleText;
            // Waits for the panel to be fully visible before the typing sound and text start.
            yield return group.DOFade(1, tweenTime).WaitForCompletion();
            AudioManager.Instance.PlayMusic("UI/Type", 1, true);
            // The coroutine ends right after this call; the rest runs in the completion callback
            // once all storyTime seconds of typing finish, e.g. 7 seconds for Level15.
            text1.DOText(story, storyTime, true, ScrambleMode.None, null).OnComplete(delegate
            {
                AudioManager.Instance.StopMusicByPath("UI/Type");

                if (OnLoadStart != null)
                OnLoadStart();

                if (isAutoLoad)
                {
                    StartCoroutine(LoadScene());
                }
            });


        }
        else
        {
            // The ending sequence returns to the map, so the later LoadScene loads MapPage instead
            // of End.
            nextScene = "MapPage";
            yield return group.DOFade(1, tweenTime).WaitForCompletion();
            AudioManager.Instance.PlayMusic("UI/Type", 1, true);

            AudioManager.Instance.PlayMusic("End/end1");
            // Five lines are typed one after another, each started from the previous one's
            // completion and each with its own clip; the chain takes 3.5+4.5+2.7+5.2+2 = 17.9
            // seconds before the typing sound stops and loading may begin.
            text0.DOText("It was Jack and Barbara! What should Lisa do next?", 3.5f, true, ScrambleMode.None, null).OnComplete(delegate
            { AudioManager.Instance.PlayMusic("End/end2");
                text1.DOText("The Teen Music Competition is coming soon! Can Aaron and Lisa win?", 4.5f, true, ScrambleMode.None, null).OnComplete(delegate
                {
                    AudioManager.Instance.PlayMusic("End/end3");
                    text2.DOText("What will happen between Aaron and Lisa?", 2.7f, true, ScrambleMode.None, null).OnComplete(delegate
                     {
                         AudioManager.Instance.PlayMusic("End/end4");
                        text3.DOText("More high school stories about Lisa and her friends will be revealed in Girlfriend guide to breakup.", 5.2f, true, ScrambleMode.None, null).OnComplete(delegate
                         {
                             AudioManager.Instance.PlayMusic("End/end5");
                            text4.DOText("Stay tuned for more!", 2f, true, ScrambleMode.None, null).OnComplete(delegate
                             {
                                 AudioManager.Instance.StopMusicByPath("UI/Type");
                                 if (OnLoadStart != null)
                                     OnLoadStart();

                                 if (isAutoLoad)
                                 {
                                     StartCoroutine(LoadScene());
                                 }
                             });
                         });
                     });
                });
            });


        }


    }

    public IEnumerator LoadScene()
    {


        if (OnLoading != null)
            OnLoading();

        // Loads in single mode, replacing the current scene while this object survives.
        m_ao = SceneManager.LoadSceneAsync(nextScene);

        // Polled once per frame until the new scene is fully loaded.
        while (!m_ao.isDone)
        {
            yield return null;
        }

        // Cleared so Update stops logging and can reach its other branch.
        m_ao = null;

        if (OnLoadEnd != null)
            OnLoadEnd();

        if (isAutoLoad)
        {
            StartCoroutine(RemoveLoading());
        }
    }

    public IEnumerator RemoveLoading()
    {
        title.DOFade(0, tweenTime);
        text1.DOFade(0, tweenTime);
        text2.DOFade(0, tweenTime);
        text3.DOFade(0, tweenTime);
        text4.DOFade(0, tweenTime);
        // Only the panel fade is awaited; it starts 0.2 seconds late, so with equal tweenTime the
        // text fades finish first.
        yield return group.DOFade(0, tweenTime).SetDelay(0.2f).WaitForCompletion();

        // Getter and end value are the same stored setting (1 unless the map's sound toggle saved
        // 0), so this sets the listener volume to that setting.
        DOTween.To(() => PlayerPrefs.GetInt("audio", 1), x => AudioListener.volume = x, PlayerPrefs.GetInt("audio", 1), tweenTime);
        // Destroy is deferred to the end of the frame, so OnRemoved below still runs with this
        // object in place.
        Destroy(gameObject);
        if (OnRemoved != null)
            OnRemoved();
    }

    private void Update()
    {
        if (m_ao != null)
        {

            print("Loading scene ..." + m_ao.progress);
        }
        else if (!isAutoLoad && !string.IsNullOrEmpty(nextScene) && PluginManager.Instance.isIap)
        {
            Destroy(gameObject);
        }
    }
}
