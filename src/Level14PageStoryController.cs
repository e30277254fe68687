using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the level's story in parts; each part hands on to the level when it ends.
/// </summary>
public class Level14PageStoryController : MonoBehaviour
{
    int m_part;

    public void Init()
    {
        m_part = 0;
    }

    public IEnumerator ShowAnim()
    {
        m_part++;
        yield return new WaitForSeconds(1f);
        if (m_part == 1)
        {
            Level14PageManager.Instance.OnStart();
        }
        else if (m_part == 2)
        {
            Level14PageManager.Instance.OnStartDesign();
        }
        else if (m_part == 3)
        {
            // Aaron calls; answering closes the phone, which plays the next part.
            BasePopUp.Show<PhoneController>("Phone").SetPhoneObject(true, false, false, false);
        }
        else if (m_part == 4)
        {
            Level14PageManager.Instance.uiController.StartCoroutine(Level14PageManager.Instance.uiController.GoNext());
        }
    }
}
