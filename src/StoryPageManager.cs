/*
 * Plays a three-page illustrated story and then moves on to the map. Each page sets a background
 * sprite taken from BasePageManager.loadedSprite, then runs a timed coroutine that loads text
 * images from streaming assets into txtTop and starts a matching music clip for each one. m_Step
 * records the current page. The skip button, after a 0.6s delay, stops every running coroutine and
 * starts the next page. On page 3 the skip instead stops all nine clips and loads the LoadingPage
 * scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoryPageManager : GamePageManager
{
    [Space]
    public Transform gameView;
    public RawImage txtTop;
    public Image page;
    public Image btnSkip;
    /// <summary>
    /// Ranges from 1 to 3; the guards in ShowPage2 and ShowPage3 keep a page from restarting once
    /// it has been reached.
    /// </summary>
    private int m_Step = 1;

    protected override void Init()
    {
        // The skip button stays hidden until ShowSkip scales it in.
        btnSkip.transform.localScale = Vector3.zero;
        // The key must already be in the shared loadedSprite dictionary before this runs.
        page.sprite = BasePageManager.loadedSprite["Story/page1.png"];
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("salon2.0_noncore_story", false);
        StartCoroutine(ShowPage1());
    }

    IEnumerator ShowPage1()
    {
        m_Step = 1;
        yield return new WaitForSeconds(0.1f);
        // The callback runs once the download finishes, including on failure with a null texture,
        // which the lambda ignores. Setting AudioListener.volume changes the volume of all audio.
        StartCoroutine(LoadSpriteAndReplace("Story/text1.png", txtTop, obj =>
        {
            txtTop.gameObject.SetActive(true);
            txtTop.SetNativeSize();
            AudioListener.volume = 1f;
            AudioManager.Instance.PlayMusic("Story/story1", 1f, false, false);
        }));
        // Text 1 is requested at about 0.1s and the skip button appears at about 3.6s. Page 1 runs
        // about 15.6s in total (0.1 + 3.5 + 6.5 + 5.5), and afterwards it stays on screen until
        // skip is pressed; nothing advances automatically.
        yield return new WaitForSeconds(1f + 2.5f);
        ShowSkip();
        StartCoroutine(LoadSpriteAndReplace("Story/text2.png", txtTop, obj =>
        {
            txtTop.gameObject.SetActive(true);
            txtTop.SetNativeSize();
            AudioManager.Instance.PlayMusic("Story/story2", 1f, false, false);
        }));
        yield return new WaitForSeconds(1.5f + 5f);
        StartCoroutine(LoadSpriteAndReplace("Story/text3.png", txtTop, obj =>
        {
            txtTop.gameObject.SetActive(true);
            txtTop.SetNativeSize();
            AudioManager.Instance.PlayMusic("Story/story3", 1f, false, false);
        }));
        yield return new WaitForSeconds(5.5f);
    }

    void ShowSkip()
    {
        btnSkip.gameObject.SetActive(true);
        // Killing existing tweens stops any running pulse, so each call restarts the pop-in from
        // zero scale. ShowPage2 and ShowPage3 rely on this when they call it twice.
        btnSkip.transform.DOKill();
        // The button cannot be clicked until the pop-in finishes.
        btnSkip.raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            // A loop count of -1 repeats forever, pulsing between 1 and 1.2 every 1.5s until
            // HideSkipAndText kills it.
            btnSkip.transform.DOScale(1.2f, 1.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            btnSkip.raycastTarget = true;
        });
    }

    void HideSkipAndText()
    {
        btnSkip.transform.DOKill();
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.gameObject.SetActive(false);
        txtTop.gameObject.SetActive(false);
    }

    IEnumerator ShowPage2()
    {
        if(m_Step < 2)
        {
            m_Step = 2;
            // The page-1 clips are stopped because skipping can happen while any of them is still
            // playing.
            AudioManager.Instance.StopMusicByPath("Story/story1");
            AudioManager.Instance.StopMusicByPath("Story/story2");
            AudioManager.Instance.StopMusicByPath("Story/story3");
            page.sprite = BasePageManager.loadedSprite["Story/page2.png"];
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(LoadSpriteAndReplace("Story/text4.png", txtTop, obj =>
            {
                txtTop.gameObject.SetActive(true);
                txtTop.SetNativeSize();
                AudioManager.Instance.PlayMusic("Story/story4", 1f, false, false);
                ShowSkip();
            }));
            yield return new WaitForSeconds(3f+1.5f);
            ShowSkip();
            StartCoroutine(LoadSpriteAndReplace("Story/text5.png", txtTop, obj =>
            {
                txtTop.gameObject.SetActive(true);
                txtTop.SetNativeSize();
                AudioManager.Instance.PlayMusic("Story/story5", 1f, false, false);
            }));
            yield return new WaitForSeconds(5.5f);
        }
    }

    IEnumerator ShowPage3()
    {
        if(m_Step < 3)
        {
            m_Step = 3;
            AudioManager.Instance.StopMusicByPath("Story/story4");
            AudioManager.Instance.StopMusicByPath("Story/story5");
            page.sprite = BasePageManager.loadedSprite["Story/page3.png"];
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(LoadSpriteAndReplace("Story/text6.png", txtTop, obj =>
            {
                txtTop.gameObject.SetActive(true);
                txtTop.SetNativeSize();
                AudioManager.Instance.PlayMusic("Story/story6", 1f, false, false);
                ShowSkip();
            }));
            yield return new WaitForSeconds(2f+1.5f);
                
            // Story7 starts without any text change, partway between text6 and text7.
            AudioManager.Instance.PlayMusic("Story/story7", 1f, false, false);
            yield return new WaitForSeconds(3f+1.5f);
            ShowSkip();
            StartCoroutine(LoadSpriteAndReplace("Story/text7.png", txtTop, obj =>
            {
                txtTop.gameObject.SetActive(true);
                txtTop.SetNativeSize();
                AudioManager.Instance.PlayMusic("Story/story8", 1f, false, false);
            }));
            yield return new WaitForSeconds(6f+1.5f);
            ShowSkip();
            StartCoroutine(LoadSpriteAndReplace("Story/text8.png", txtTop, obj =>
            {
                txtTop.gameObject.SetActive(true);
                txtTop.SetNativeSize();
                AudioManager.Instance.PlayMusic("Story/story9", 1f, false, false);
            }));
            yield return new WaitForSeconds(3.5f);
        }
    }

    public void OnClickSkip()
    {
        btnSkip.raycastTarget = false;
        // Turning off the raycast target keeps further clicks from queuing more Skip calls during
        // the 0.6s delay.
        Invoke("Skip", 0.6f);
    }

    void Skip()
    {
        HideSkipAndText();
        if (m_Step == 1)
        {
            // Stopping all coroutines also cancels any download still pending on the current page,
            // so its callback cannot show old text over the new page.
            StopAllCoroutines();
            StartCoroutine(ShowPage2());
        }
        else if (m_Step == 2)
        {
            StopAllCoroutines();
            StartCoroutine(ShowPage3());
        }
        else
        {
            StopAllCoroutines();
            // On the last page any of the nine clips might still be playing, so each is stopped by
            // path before the scene changes.
            AudioManager.Instance.StopMusicByPath("Story/story1");
            AudioManager.Instance.StopMusicByPath("Story/story2");
            AudioManager.Instance.StopMusicByPath("Story/story3");
            AudioManager.Instance.StopMusicByPath("Story/story4");
            AudioManager.Instance.StopMusicByPath("Story/story5");
            AudioManager.Instance.StopMusicByPath("Story/story6");
            AudioManager.Instance.StopMusicByPath("Story/story7");
            AudioManager.Instance.StopMusicByPath("Story/story8");
            AudioManager.Instance.StopMusicByPath("Story/story9");
            UnlockManager.returnMap = false;
            UnlockManager.loadingScenes = "MapPage";
            SceneManager.LoadScene("LoadingPage");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnDisable()
    {
    }
        
    /// <summary>
    /// 写在外面的避免重新创建 
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage rawImage, System.Action<Texture2D> callBack = null)
    {
        // Destroys the previous text texture before assigning the new one, so each text image is
        // freed when it is replaced. If the download fails, the RawImage keeps a reference to the
        // destroyed texture.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (rawImage && rawImage.texture)
                DestroyImmediate(rawImage.texture, false);
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                rawImage.texture = tex;
                tex.name = url;
                if (callBack != null)
                    callBack.Invoke(tex);
            }
            else
            {
                if (callBack != null)
                    callBack.Invoke(null);
            }
        }
        www.Dispose();
    }
}
