/*
 * Steps a ScrollRect by a tenth of its normalized range on each click, with the direction value
 * picking the axis and sign. Start wires the click to OnClickBtn on the same object's Button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollButtonController : MonoBehaviour
{
    public ScrollRect scrollRect;
    public Direction direction;

    public enum Direction { LeftBtn, RightBtn, TopBtn, DownBtn }

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    void OnClickBtn()
    {
        // The click sound plays even when scrollRect is missing or disabled.
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (scrollRect && scrollRect.enabled)
        {
            if (direction == Direction.LeftBtn)
            {
                // Only the current position is checked, not the target, so from 0.05 a left tap
                // tweens toward -0.05.
                if (scrollRect.horizontalNormalizedPosition > 0)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - .1f, .4f);
                }
            }
            else if (direction == Direction.RightBtn)
            {
                if (scrollRect.horizontalNormalizedPosition < 1)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + .1f, .4f);
                }
            }
            else if (direction == Direction.TopBtn)
            {
                // TopBtn lowers verticalNormalizedPosition and DownBtn raises it, each over 0.4 s.
                if (scrollRect.verticalNormalizedPosition > 0)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - .1f, .4f);
                }
            }
            else if (direction == Direction.DownBtn)
            {
                if (scrollRect.verticalNormalizedPosition < 1)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + .1f, .4f);
                }
            }
        }
    }
}
