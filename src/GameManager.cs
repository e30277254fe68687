/*
 * Holds shared event-name constants and one lazily created instance.
 */
using UnityEngine;

public class GameManager {


    static GameManager m_Instance;
    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    public const string EVENT_POPUP = "event_popup";
    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

    /// <summary>
    /// The instance is created on first access and reused afterwards; as a plain class it needs no
    /// scene object.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameManager();
            }
            return m_Instance;
        }
    }
}
