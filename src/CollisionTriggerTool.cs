using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// While its drag is on, finds which of its targets lies under the trigger and raises onHover
/// every frame it is there.
/// </summary>
public class CollisionTriggerTool : MonoBehaviour
{
    [Serializable]
    public class ToolEvent : UnityEvent<CollisionTriggerTool>
    {
    }

    public UGUIDrag drager;
    public BoxCollider2D trigger;
    public Collider2D[] targets;
    /// <summary>
    /// A purchase alone does not make a tool locked by its step draggable.
    /// </summary>
    public bool doubleLock;
    public ToolEvent onHover;

    [HideInInspector]
    public Collider2D currentCollider;

    void Update()
    {
        if (drager == null || !drager.isDragging)
            return;
        Bounds b = trigger.bounds;
        foreach (Collider2D hit in Physics2D.OverlapBoxAll(b.center, b.size, 0))
        {
            if (Array.IndexOf(targets, hit) >= 0)
            {
                currentCollider = hit;
                onHover.Invoke(this);
                return;
            }
        }
    }

    public void SetDragEnable(bool enable)
    {
        drager.enabled = enable;
    }

    public void HideDraggingTip()
    {
        Transform arrow = transform.Find("Arrow");
        if (arrow != null)
            arrow.gameObject.SetActive(false);
    }
}
