/*
 * Plain fade overlay for non-level scene changes: it fades in while fading the global audio volume
 * to zero, loads nextScene asynchronously, then fades out, restores the saved volume and destroys
 * itself. It runs the same ShowLoading, LoadScene, RemoveLoading chain and raises the same events
 * as the story overlay, but ShowLoading awaits the fade directly instead of a typing callback.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading3 : MonoBehaviour
{
    public static Loading3 Instance;

    public CanvasGroup group;
    public float delay;
    public float tweenTime = 0.5f;
    public string nextScene;
    public bool isAutoLoad;

    public event Action OnLoadStart;

    public event Action OnLoading;

    public event Action OnLoadEnd;

    public event Action OnRemoved;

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
        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator ShowLoading()
    {
        group.alpha = 0;
        yield return new WaitForSeconds(delay);

        // Runs alongside the panel fade and is not awaited; RemoveLoading brings the volume back.
        DOTween.To(() => AudioListener.volume, x => AudioListener.volume = x, 0, tweenTime);
        yield return group.DOFade(1, tweenTime).WaitForCompletion();

        if (OnLoadStart != null)
            OnLoadStart();

        if (isAutoLoad)
        {
            StartCoroutine(LoadScene());
        }
    }

    public IEnumerator LoadScene()
    {

        if (OnLoading != null)
            OnLoading();

        m_ao = SceneManager.LoadSceneAsync(nextScene);

        while (!m_ao.isDone)
        {
            yield return null;
        }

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
        yield return group.DOFade(0, tweenTime).SetDelay(0.2f).WaitForCompletion();

        // Restores the volume from the stored setting (0 muted, 1 on, default 1) after the mute in
        // ShowLoading.
        DOTween.To(() => PlayerPrefs.GetInt("audio", 1), x => AudioListener.volume = x, PlayerPrefs.GetInt("audio", 1), tweenTime);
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
