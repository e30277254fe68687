/*
 * Takes a screenshot of the game view without the HUD anchors, crops it to a 1080:1590 shape,
 * shows it and lets the player save it. Start hides the anchors, waits for the frame to render,
 * reads the cropped pixels, restores the anchors, encodes the PNG into the static m_bytes and then
 * reveals the popup. OnClickDownload asks PluginManager for permission and saves m_bytes. Save
 * results come back through PluginManager events, subscribed only on Android and iPhone while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class ScreenShotPopUP : MonoBehaviour
{

    public Image mask;
    public Transform container;
    public RawImage pic;

    private static byte[] m_bytes;
    private Rect m_rect;

    private IEnumerator Start()
    {
        // Scale zero keeps the popup itself out of the capture until it is revealed.
        transform.localScale = Vector3.zero;
        //搜索所有锚点并隐藏
        var leftAnchor = GameObject.Find("/Canvas/Left_Anchor");
        // GameObject.Find only returns active objects, so an anchor that is already hidden is not
        // found and stays hidden afterwards.
        var leftTopAnchor = GameObject.Find("/Canvas/Left_Top_Anchor");
        var rightTopAnchor = GameObject.Find("/Canvas/Right_Top_Anchor");
        var middleAnchor = GameObject.Find("/Canvas/Middle_Anchor");
        var rightAnchor = GameObject.Find("/Canvas/Right_Anchor");
        var rightAnchor2 = GameObject.Find("/Canvas/Right_Anchor2");

        if (leftAnchor)
        {
            leftAnchor.SetActive(false);
        }
        if (leftTopAnchor)
        {
            leftTopAnchor.SetActive(false);
        }
        if (rightTopAnchor)
        {
            rightTopAnchor.SetActive(false);
        }
        if (middleAnchor)
        {
            middleAnchor.SetActive(false);
        }
        if (rightAnchor)
        {
            rightAnchor.SetActive(false);
        }
        if (rightAnchor2)
        {
            rightAnchor2.SetActive(false);
        }

        // ReadPixels needs the frame fully rendered, which WaitForEndOfFrame gives, and the hidden
        // anchors are absent from that frame.
        yield return new WaitForEndOfFrame();
        float screenRatio = (float)Screen.width / Screen.height;
        // Example: at 1080x1920, screenRatio is 0.5625, below targetRatio of about 0.679, so about
        // 225 pixels are cut from the bottom of the height.
        float targetRatio = 1080f / 1590;
        float distance;
        if (screenRatio >= targetRatio)
        {
            // On a wider screen the excess is cut from the left: at 1080x1440 the ratio is 0.75,
            // distance is about 1440 * 0.071 = 102, so the rect starts at x 102 with width 978.
            distance = Screen.height * (screenRatio - targetRatio);
            m_rect = new Rect(distance, 0, Screen.width - distance, Screen.height);
        }
        else
        {
            distance = Screen.height * (targetRatio - screenRatio);
            m_rect = new Rect(0, distance, Screen.width, Screen.height - distance);
        }
        var texture = Capture();
        // The anchors come back one frame after the capture.
        yield return new WaitForEndOfFrame();
        if (leftAnchor)
        {
            leftAnchor.SetActive(true);
        }
        if (leftTopAnchor)
        {
            leftTopAnchor.SetActive(true);
        }
        if (rightTopAnchor)
        {
            rightTopAnchor.SetActive(true);
        }
        if (middleAnchor)
        {
            middleAnchor.SetActive(true);
        }
        if (rightAnchor)
        {
            rightAnchor.SetActive(true);
        }
        if (rightAnchor2)
        {
            rightAnchor2.SetActive(true);
        }

        // The PNG bytes are ready before the popup shows, so Download always has them; m_bytes
        // is static, so they are shared by every instance.
        m_bytes = texture.EncodeToPNG();
        yield return new WaitForSeconds(0.5f);
        transform.localScale = Vector3.one;
        pic.texture = texture;
        yield return new WaitForSeconds(0.1f);
    }

    public void OnClickClose()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        // Disabling the component runs OnDisable, which drops the save events before the object is
        // destroyed 0.65 s later.
        enabled = false;
        container.DOScale(0f, .5f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.4f).OnComplete(delegate ()
        {
            Destroy(gameObject);
        });
    }


    public void OnClickDownload()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.OnPermissionAction = (value) =>
        {
            // Denied permission gives feedback only on iPhone; on other platforms nothing is
            // shown.
            if (value)
            {
                PluginManager.Instance.sharePlugin.SaveImage("Girl Friends To Breakup", m_bytes, m_bytes.Length);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                OnImageSaveFailed();
            }
        };
        PluginManager.Instance.RequestPermission();
    }

    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
        }
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
    }

    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

    void OnDestroy()
    {
        // A texture made with new is not released until destroyed, so it goes with the popup;
        // clearing m_bytes drops the shared PNG data.
        Destroy(pic.texture);
        m_bytes = null;
    }

    public Texture2D Capture()
    {
        // Width and height are truncated to ints from the crop rect; ReadPixels copies the rect
        // into the texture at 0,0 and Apply uploads it.
        Texture2D texture = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(m_rect, 0, 0, false);
        texture.Apply();
        return texture;
    }
}
