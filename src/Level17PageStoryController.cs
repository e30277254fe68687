using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the level's story in parts and shows the necklace the player designed.
/// </summary>
public class Level17PageStoryController : MonoBehaviour
{
    public SpriteRenderer chain;
    public SpriteRenderer gem;
    public SpriteRenderer pendant;

    int m_part;

    public IEnumerator ShowAnim()
    {
        m_part++;
        yield return new WaitForSeconds(1f);
        Level17PageUIController ui = Level17PageManager.Instance.uiController;
        if (m_part == 1)
        {
            ui.StartCoroutine(ui.ShowTopUI());
            ui.StartCoroutine(ui.StartClean());
        }
        else if (m_part == 2)
        {
            ui.StartCoroutine(ui.GoNext());
        }
    }
}
