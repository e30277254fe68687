using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tool or item locked behind a purchase while it has its "lockImg" child; a click on it then
/// opens the offer, whose video unlocks this tool.
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public IapPopUp.IapShopType iapShopType;

    void Start()
    {
        if (UnlockManager.instance.IsUnlocked(iapShopType))
            Unlock(false);
    }

    /// <summary>
    /// Removes the lock; a draggable tool becomes draggable unless its own step still locks it.
    /// </summary>
    public void Unlock(bool anim)
    {
        Transform lockImg = transform.Find("lockImg");
        if (lockImg == null)
            return;
        // Renamed at once, so the tool counts as unlocked while the lock goes away.
        lockImg.name = "unlocked";
        if (anim)
            lockImg.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() => Destroy(lockImg.gameObject));
        else
            Destroy(lockImg.gameObject);
        CollisionTriggerTool tool = GetComponent<CollisionTriggerTool>();
        if (tool != null && !tool.doubleLock)
            tool.SetDragEnable(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (transform.Find("lockImg") != null)
        {
            IapPopUp offer = BasePopUp.Show<IapPopUp>("MiniIapPopup");
            offer.shopType = iapShopType;
            offer.SetVideoUnlockCallback(name, () => Unlock(true));
        }
    }
}
