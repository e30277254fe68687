/*
 * Holds the level's characters, backgrounds and necklace design. Init puts them into their
 * starting state, with only the first background shown. ShowMineral loads the mineral sprite and
 * reveals it only after the load completes. The rate and status fields hold each tool's progress
 * for other code to set and read.
 */
using UnityEngine;

/// <summary>
/// The level's characters, backgrounds and necklace design, and how far each tool has got.
/// </summary>
public class Level14PageViewController : BaseView
{
    [Space]
    public Transform aaronMakeup;
    public Transform aaronDress;
    public Transform necklaceDesign;
    public SpriteRenderer bg;
    public SpriteRenderer bg2;
    /// <summary>
    /// 项链设计上的矿石
    /// </summary>
    public SpriteRenderer mineral;

    public bool hammerStatus;
    public float windCompleteRate;
    public float sprayCompleteRate;
    public float meltCompleteRate;
    public float hammerCompleteRate;
    public float crackCompleteRate;
    public float rustCompleteRate;

    public void Init()
    {
        aaronMakeup.gameObject.SetActive(false);
        aaronDress.gameObject.SetActive(false);
        necklaceDesign.gameObject.SetActive(false);
        bg.gameObject.SetActive(true);
        bg2.gameObject.SetActive(false);
    }

    public void ShowMineral()
    {
        // The mineral stays hidden until the load's callback runs.
        StartCoroutine(LoadSpriteAndReplace("necklacedesign/mineral6.png", mineral, tex => mineral.gameObject.SetActive(true)));
    }
}
