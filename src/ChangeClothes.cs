/*
 * Applies one of three outfit styles to a Spine skeleton on Start, chosen by the "StyleIndex"
 * PlayerPrefs value (default 0). It passes the textures of inspector-assigned sprites to
 * ChangeRegionSkin and ChangeMeshSkin from ChangeSkin, using the string arguments as target names.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class ChangeClothes : ChangeSkin {
    public Sprite armL1, armL3, armR1, armR3;
    public Sprite legLU, legLD, legRU, legRD;
    public Sprite body1, body3;
    public Sprite dress1, dress3;

    public Sprite shoeL1,shoeL2,shoeR1,shoeR2;


    // Use this for initialization
    void Start () {
        // Style 0 swaps only the shoes, to the second pair. Styles 1 and 2 swap arms, legs, the
        // "yao-kuzi" region and the upper-body mesh from set 1 or set 3, and style 2 leaves the
        // shoes alone. Any other value changes nothing. Every sprite a style uses must be
        // assigned, because reading .texture from an empty field throws.
        int index = PlayerPrefs.GetInt("StyleIndex", 0);
        if (index == 1)
        {
            ChangeRegionSkin("arm_l_1_black", armL1.texture);
            ChangeRegionSkin("arm_r_1_black", armR1.texture);
            ChangeRegionSkin("leg_l1", legLU.texture);
            ChangeRegionSkin("leg_r1", legRU.texture);
            ChangeRegionSkin("leg_l_2_black", legLD.texture);
            ChangeRegionSkin("leg_r_2_black", legRD.texture);
            ChangeRegionSkin("shoes-l-1", shoeL1.texture);
            ChangeRegionSkin("shoes-r-1", shoeR1.texture);
            ChangeRegionSkin("yao-kuzi", dress1.texture);
            ChangeMeshSkin("shangshen-heise", body1.texture);
        }
        else if (index == 0)
        {
            ChangeRegionSkin("shoes-l-1", shoeL2.texture);
            ChangeRegionSkin("shoes-r-1", shoeR2.texture);
        }
        else if (index == 2)
        {
            ChangeRegionSkin("arm_l_1_black", armL3.texture);
            ChangeRegionSkin("arm_r_1_black", armR3.texture);
            ChangeRegionSkin("leg_l1", legLU.texture);
            ChangeRegionSkin("leg_r1", legRU.texture);
            ChangeRegionSkin("leg_l_2_black", legLD.texture);
            ChangeRegionSkin("leg_r_2_black", legRD.texture);
            ChangeRegionSkin("yao-kuzi", dress3.texture);
            ChangeMeshSkin("shangshen-heise", body3.texture);
        }
	}
    /// <summary>
    /// Waits for the request, invokes callBack whether or not it succeeded, then disposes the
    /// request.
    /// </summary>
    IEnumerator LoadTexture(string url, string skinName, System.Action callBack = null)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            Texture2D texture = www.textureNonReadable;
        }
        if (callBack != null)
            callBack();
        www.Dispose();
    }

}
