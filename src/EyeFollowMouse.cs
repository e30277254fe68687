using UnityEngine;

public class EyeFollowMouse : MonoBehaviour
{
    Vector3 m_Pos;
    public float radiusX = 1;
    public float radiusY = 1;

    public float followDamp = 2;
    public float backDamp = 10;

    /// <summary>
    /// Bounds of a box extending radiusX and radiusY either side of the starting local position.
    /// </summary>
    float m_MinX, m_MinY, m_MaxX, m_MaxY;
    // Use this for initialization
    void Start()
    {
        m_Pos = transform.localPosition;
        m_MaxX = m_Pos.x + radiusX;
        m_MaxY = m_Pos.y + radiusY;
        m_MinX = m_Pos.x - radiusX;
        m_MinY = m_Pos.y - radiusY;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // Flattened and normalised so the target sits one unit toward the pointer, then
            // clamped into the box. The Lerp factor is damp * deltaTime, for example
            // 2 * 0.016 = 0.032 per frame.
            Vector3 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            dir.z = 0;
            dir = dir.normalized;
            Vector3 target = transform.localPosition + dir;
            target.x = Mathf.Clamp(target.x, m_MinX, m_MaxX);
            target.y = Mathf.Clamp(target.y, m_MinY, m_MaxY);
            target.z = transform.localPosition.z;
            transform.localPosition = Vector3.Lerp(transform.localPosition, target, followDamp * Time.deltaTime);
        }
        else
        {
            // When released, the eye eases back to its rest position.
            transform.localPosition = Vector3.Lerp(transform.localPosition, m_Pos, backDamp * Time.deltaTime);
        }

    }
}
