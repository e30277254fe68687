using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the level's story in parts and shows the necklace the player designed.
/// </summary>
public class Level19PageStoryController : MonoBehaviour
{
    public SpriteRenderer chain;
    public SpriteRenderer gem;
    public SpriteRenderer pendant;

    int m_part;

    public IEnumerator ShowAnim()
    {
        m_part++;
        yield return new WaitForSeconds(1f);
        Level19PageUIController ui = Level19PageManager.Instance.uiController;
        if (m_part == 1)
        {
            ui.StartCoroutine(ui.ShowUI());
            ui.OnStartRepair();
        }
        else if (m_part == 2)
        {
            // Lisa calls on facetime; answering closes the phone, which plays the next part.
            Level19PageManager.Instance.viewController.OnLoadFacetimeTexture();
            BasePopUp.Show<PhoneController>("Phone").SetPhoneObject(false, false, false, true);
        }
        else if (m_part == 3)
        {
            ui.StartCoroutine(ui.GoNext());
        }
    }
}
