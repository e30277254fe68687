using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A page of the game: level steps, shared particles, background music, unlock events and the
/// map, home, store and photo buttons. A page whose scene is locked shows the lock overlay.
/// </summary>
public class GamePageManager : BasePageManager
{
    public bool STEP_1, STEP_2, STEP_3, STEP_4, STEP_5, STEP_6;

    [Space]
    public ParticleSystem levelfinishParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem togetherParticle;
    public AudioClip bgMusic;

    /// <summary>
    /// 场景解锁id, empty when the scene is free
    /// </summary>
    public string unlockId;

    protected override void Start()
    {
        Messenger.AddListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        if (bgMusic != null)
            AudioManager.Instance.PlayBgMusic(bgMusic);
        if (!string.IsNullOrEmpty(unlockId) && !UnlockManager.instance.IsMapSceneUnlocked(unlockId))
            BasePopUp.Show<ScenLockedController>("ScenLocked").unlockId = unlockId;
        base.Start();
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    public void OnClickMap()
    {
        UnlockManager.loadingScenes = "MapPage";
        SceneManager.LoadScene("LoadingPage");
    }

    public void OnClickHome()
    {
        UnlockManager.loadingScenes = "HomePage";
        SceneManager.LoadScene("LoadingPage");
    }

    /// <summary>
    /// Buys the full version in the store.
    /// </summary>
    public void OnClickStore()
    {
        UnlockManager.instance.Buy(UnlockManager.full_version);
    }

    public void OnClickPhoto()
    {
        BasePopUp.Show<ScreenShotPopUP>("ScreenShotPopUP");
    }

    protected override void OnDestroy()
    {
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_CONTENT, OnUnlockContents);
        Messenger.RemoveListener(GameManager.EVENT_UNLOCK_LEVEL, OnUnlockLevels);
        base.OnDestroy();
    }
}
