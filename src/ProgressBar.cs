using UnityEngine;
using DG.Tweening;

public class ProgressBar : MonoBehaviour
{

    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    private const float LIGHT_POS = 270f;
    private const float BAR_POS = 335f;
    private const float MIN_PRO = 30f;
    private const float MAX_PRO = 367f;



    private float m_Progress;

    public float progress
    {
        get
        {
            return m_Progress;
        }
        set
        {
            m_Progress = Mathf.Clamp01(value);

            // The shine sweep restarts only once the last one has reached its right end, so
            // repeated updates do not restart it halfway.
            if (lights.anchoredPosition.x >= LIGHT_POS - 1f)
            {
                lights.DOKill();
                lights.anchoredPosition = new Vector2(-LIGHT_POS, lights.anchoredPosition.y);
                lights.DOAnchorPosX(LIGHT_POS, 0.5f).SetDelay(1f);
            }

            bar.DOKill();
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);
            // Example: 0.5 gives 183.5 + 15 = 198.5, which is above 183.5, so 15 is removed to
            // give 183.5. Small values keep the +15 and are held at MIN_PRO, so an empty bar still
            // shows 30 wide.
            float width = MAX_PRO * m_Progress + 15;
            if (width > 183.5f)
                width -= 15;
            Vector2 size = new Vector2(Mathf.Clamp(width, MIN_PRO, MAX_PRO), probar.sizeDelta.y);
            probar.DOSizeDelta(size, 0.15f);
        }
    }
}
