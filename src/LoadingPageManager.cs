/*
 * Runs when the intermediate loading scene starts: after a short wait and an unload of unused
 * assets, it spawns the overlay that matches UnlockManager.loadingScenes and starts it in
 * auto-load mode. The coroutine runs on the spawned overlay, which survives the scene switch.
 */
using System.Collections;
using UnityEngine;

public class LoadingPageManager : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        Resources.UnloadUnusedAssets();
        if (UnlockManager.loadingScenes == "level")
        {
            var loader = Instantiate(Resources.Load<GameObject>("Loading2"));
            var loading = loader.GetComponent<Loading2>();
            loading.delay = 0.25f;
            loading.isAutoLoad = true;

            // currentLv is 1-based; 2 to 6 map to Level15 to Level19, and any other value, 1
            // included, falls back to Level14.
            var nextScene = "Level14";
            if (UnlockManager.currentLv == 2)
                nextScene = "Level15";
            else if (UnlockManager.currentLv == 3)
                nextScene = "Level16";
            else if (UnlockManager.currentLv == 4)
                nextScene = "Level17";
            else if (UnlockManager.currentLv == 5)
                nextScene = "Level18";
            else if (UnlockManager.currentLv == 6)
                nextScene = "Level19";

            loading.nextScene = nextScene;
            loading.StartCoroutine(loading.ShowLoading());
        }
        else
        {
            var loader = Instantiate(Resources.Load<GameObject>("Loading3"));
            var loading = loader.GetComponent<Loading3>();
            loading.delay = 0.25f;
            loading.isAutoLoad = true;
            // Any value other than "level" is itself the scene name to load.
            loading.nextScene = UnlockManager.loadingScenes;
            loading.StartCoroutine(loading.ShowLoading());
        }
    }
}
