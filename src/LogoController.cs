/*
 * Plays a squash-and-stretch bounce with music when the logo is clicked. The component disables
 * itself during the animation so the event system ignores further clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class LogoController : MonoBehaviour, IPointerClickHandler
{
    private float m_scale;

    void Start ()
    {
        m_scale = transform.localScale.x;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        enabled = false;
        AudioManager.Instance.PlayMusic("Home/breakup");

        Sequence sequence = DOTween.Sequence();
        // Example: with m_scale 1 the logo goes to (1.05, 0.95), then (0.95, 1.05), then back to
        // (1, 1) over 0.5 s.
        sequence.Append(transform.DOScale(new Vector3(m_scale + 0.05f, m_scale - 0.05f, 1f), 0.15f));
        sequence.Append(transform.DOScale(new Vector3(m_scale - 0.05f, m_scale + 0.05f, 1f), 0.2f));
        sequence.Append(transform.DOScale(new Vector3(m_scale, m_scale, 1f), 0.15f));
        sequence.Play();
        // Clicks are accepted again only after the whole sequence completes.
        sequence.OnComplete(()=>{enabled = true;});
    }
}
