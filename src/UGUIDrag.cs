using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// While enabled, dragging moves dragTarget with the pointer; when the drag ends it goes back
/// to where the drag began.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform dragTarget;
    /// <summary>
    /// The tool's trigger area, which the target is lined up by.
    /// </summary>
    public Transform trigger;
    public UnityEvent onBeginDrag;
    public UnityEvent onEndDrag;

    public event Action<UGUIDrag> OnTweenOverAction;

    Vector3 m_home;
    Vector3 m_grab;
    bool m_dragging;
    Tween m_back;

    public bool isDragging
    {
        get
        {
            return m_dragging;
        }
    }

    public Vector3 originToTriggerOffset
    {
        get
        {
            return dragTarget.position - (trigger ? trigger.position : transform.position);
        }
    }

    void Awake()
    {
        if (dragTarget == null)
            dragTarget = transform;
    }

    void OnDisable()
    {
        m_dragging = false;
    }

    Vector3 PointerWorld(PointerEventData eventData)
    {
        Vector3 p = Camera.main ? Camera.main.ScreenToWorldPoint(eventData.position) : (Vector3)eventData.position;
        p.z = dragTarget.position.z;
        return p;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Caught on its way back, the target still belongs where it came from.
        if (m_back == null || !m_back.IsActive())
            m_home = dragTarget.position;
        m_back.Kill();
        m_grab = dragTarget.position - PointerWorld(eventData);
        m_dragging = true;
        onBeginDrag.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_dragging)
            dragTarget.position = PointerWorld(eventData) + m_grab;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_dragging)
            return;
        m_dragging = false;
        onEndDrag.Invoke();
        BackPosition();
    }

    public void BackPosition()
    {
        m_back = dragTarget.DOMove(m_home, 0.3f).OnComplete(() =>
        {
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        });
    }
}
