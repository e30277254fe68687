/*
 * Buying picks the product from the shop type and closes the offer only after a paid result.
 * Watching the rewarded video runs the stored unlock callback and then closes. Every button first
 * plays the common click sound.
 */
using System;
using UnityEngine;

/// <summary>
/// Offer to buy what the shop type sells, or to unlock by watching a video.
/// </summary>
public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        Full_Decora,
        Full_Level
    }

    public IapShopType shopType;

    Action m_videoUnlock;

    /// <summary>
    /// The id is not kept; only the callback is stored, and it replaces any earlier one.
    /// </summary>
    public void SetVideoUnlockCallback(string id, Action callback)
    {
        m_videoUnlock = callback;
    }

    public void OnClickBuy()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Full_Decora sells all_content, and every other type sells all_level.
        string product = shopType == IapShopType.Full_Decora ? UnlockManager.all_content : UnlockManager.all_level;
        UnlockManager.instance.Buy(product, paid =>
        {
            // An unpaid result leaves the offer open, so the player can retry or watch the video
            // instead.
            if (paid)
                Close();
        });
    }

    public void OnClickVideo()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.ShowRewardedVideo(watched =>
        {
            if (watched)
            {
                if (m_videoUnlock != null)
                    m_videoUnlock();
                Close();
            }
        });
    }

    public void OnClickClose()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Close();
    }
}
