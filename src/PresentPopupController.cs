/*
 * Shows three reward boxes, lets the player open one and reveals a random entry from datas. OnShow
 * starts the Animator, OnAnimComplete makes the boxes clickable, and OnClickBox locks all three,
 * opens the clicked one, saves the picked id and loads the reward image. Once it loads,
 * ShowRewardAnim plays the reveal, calls OnComplete and, when autoMap is set, goes to MapPage
 * through LoadingPage.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class PresentPopupController : BasePopUp
{
    [Serializable]
    public class Data
    {
        public string lv;
        public string id;
        public string img;
    }

    [Space] public Image bg;
    public Image title;
    public Image box1;
    public Image box2;
    public Image box3;
    public Image reward;

    public ParticleSystem paticle;
    [Header("数据")]
    public TextAsset csv;
    public Data[] datas;

    public Action OnComplete;
    public bool autoMap = true;

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["comm/box/bg.png"];
        title.sprite = loadedSprite["comm/box/choose.png"];
        box1.sprite = loadedSprite["comm/box/box1_2.png"];
        box2.sprite = loadedSprite["comm/box/box2_2.png"];
        box3.sprite = loadedSprite["comm/box/box3_2.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        GetComponent<Animator>().enabled = true;
    }

    public void OnAnimComplete()
    {
        box1.GetComponent<Button>().interactable = true;
        box2.GetComponent<Button>().interactable = true;
        box3.GetComponent<Button>().interactable = true;
    }

    public void OnClickBox(Image img)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // All three are locked, so only one box can be opened per showing.
        box1.GetComponent<Button>().interactable = false;
        box2.GetComponent<Button>().interactable = false;
        box3.GetComponent<Button>().interactable = false;

        // The opened sprite path comes from the object name, so a box named box2 uses
        // comm/box/box2_1.png; that key must be in loadedSprite.
        img.sprite = loadedSprite["comm/box/" + img.name + "_1.png"];
        img.SetNativeSize();
        reward.rectTransform.anchoredPosition = img.rectTransform.anchoredPosition;

        // With ints Random.Range excludes the upper bound, so any entry can be picked; datas must
        // not be empty.
        var data = datas[UnityEngine.Random.Range(0, datas.Length)];

        string url = "rewards/" + data.img + ".png";
        StartCoroutine(LoadSpriteAndReplace(url, reward, (obj) =>
        {
            reward.SetNativeSize();
            StartCoroutine(ShowRewardAnim());
        }));
        // The id is saved at once, before the reward image has loaded.
        UnlockManager.instance.SaveById(data.id);
    }

    IEnumerator ShowRewardAnim()
    {
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        reward.color = Color.white;
        reward.transform.localScale = Vector3.zero;
        reward.transform.DOScale(1f, 1f);
        reward.rectTransform.DOAnchorPos(new Vector2(0, 70f), 1f).SetEase(Ease.OutSine);

        // Both move tweens start together; this one waits 1.2 s, just after the 1 s rise to y 70
        // ends, then drops to y -80, so the yield returns about 2.2 s into the reveal.
        yield return reward.rectTransform.DOAnchorPos(new Vector2(0, -80), 1f).SetEase(Ease.InSine).SetDelay(1.2f).WaitForCompletion();
        box1.DOFade(0, .3f);
        box2.DOFade(0, .3f);
        box3.DOFade(0, .3f);

        paticle.transform.position = reward.transform.position;
        paticle.Play();

        // The pulse between 1 and 1.5 loops forever and runs through the 3 s wait.
        reward.transform.DOScale(1.5f, .75f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(3f);
        if (OnComplete != null)
            OnComplete();
        if (autoMap)
        {
            UnlockManager.loadingScenes = "MapPage";
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingPage");
        }
    }
}
