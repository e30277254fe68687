/*
 * Puts sprites on this page's renderers. Init takes two backgrounds from
 * BasePageManager.loadedSprite and starts the necklace loads. The other loaders read PNG files
 * under ResManager.streamingAssetPath with WWW coroutines, and each one swaps a downloaded texture
 * into the target SpriteRenderer. The necklace chain and gem files are chosen by UnlockManager
 * indices and written into the story controller's chain, gem and pendant renderers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Object = UnityEngine.Object;

public class Level19PageViewController : BaseView {
	[Space] 
	public SpriteRenderer bg;
	[Space] 
	public SpriteRenderer bg2;
	[Space] 
	public SpriteRenderer bg3;
	[Space]
	public SpriteRenderer bg4;

	public SpriteRenderer facetimebg1;
	public SpriteRenderer facetimebg2;
	public SpriteRenderer facetimebg3;
	public SpriteRenderer facetimebg4;
	public SpriteRenderer facetimebg5;
	public SpriteRenderer facetimeframe;
	public SpriteRenderer facetimeinterval1;
	public SpriteRenderer facetimeinterval2;

	public void Init()
	{
		bg.sprite         = BasePageManager.loadedSprite["bg/musicroombg.png"];
		bg2.sprite        = BasePageManager.loadedSprite["computer/bg.png"];
		OnLoadNecklace();
	}

	public void ShowLisa()
	{
		
	}

	IEnumerator LoadTexture(string url, SpriteRenderer sr, System.Action callBack = null)
	{
		WWW www = new WWW (url);
		yield return www;

		if(www.isDone)
		{
			// The old sprite and texture are destroyed only for non-packed sprites, since packed
			// atlas sprites share a texture with others.
			if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
			{
				DestroyImmediate (sr.sprite.texture, false);
				DestroyImmediate (sr.sprite, false);
			}
			Texture2D tex = www.textureNonReadable;
			// The sprite covers the whole texture, with a centre pivot and 100 pixels per unit.
			sr.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
		}

		// The callback runs whether or not the download finished.
		if (callBack != null)
			callBack ();
		www.Dispose ();
	}

	/// <summary>
	/// 加载facetime
	/// </summary>
	public void OnLoadFacetimeTexture()
	{
		// Each file loads in its own coroutine, so the renderers may be filled in any order.
		string url = ResManager.streamingAssetPath + "bg/facetimebg4.png";
		StartCoroutine(LoadTexture(url, facetimebg1));
		url = ResManager.streamingAssetPath + "bg/facetimebg5.png";
		StartCoroutine(LoadTexture(url, facetimebg2));
		url = ResManager.streamingAssetPath + "bg/facetimebg6.png";
		StartCoroutine(LoadTexture(url, facetimebg3));
		url = ResManager.streamingAssetPath + "bg/facetimebg7.png";
		StartCoroutine(LoadTexture(url, facetimebg4));
		url = ResManager.streamingAssetPath + "bg/facetimebg8.png";
		StartCoroutine(LoadTexture(url, facetimebg5));
		url = ResManager.streamingAssetPath + "bg/facetimeframe.png";
		StartCoroutine(LoadTexture(url, facetimeframe));
		url = ResManager.streamingAssetPath + "bg/facetimeinterval4.png";
		StartCoroutine(LoadTexture(url, facetimeinterval1));
		url = ResManager.streamingAssetPath + "bg/facetimeinterval7.png";
		StartCoroutine(LoadTexture(url, facetimeinterval2));

	}

	public void OnStartBgTexture()
	{
		string url = ResManager.streamingAssetPath + "bg/wardrobebg.png";
		
		url        = ResManager.streamingAssetPath + "bg/monitorbg.png";
		StartCoroutine(LoadTexture(url, bg4));
	} 

	public void OnLoadNecklace()
	{
		// The file name is the index value, so chainIndex 3 loads "necklacedesign/chain/3.png".
		string url = ResManager.streamingAssetPath + "necklacedesign/chain/" + UnlockManager.chainIndex + ".png";
		StartCoroutine(LoadTexture(url, Level19PageManager.Instance.storyController.chain));
		url        = ResManager.streamingAssetPath + "necklacedesign/gem/" + UnlockManager.gemIndex + ".png";
		StartCoroutine(LoadTexture(url, Level19PageManager.Instance.storyController.gem));
		url        = ResManager.streamingAssetPath + "necklacedesign/mineral6.png";
		StartCoroutine(LoadTexture(url, Level19PageManager.Instance.storyController.pendant));
	}
}
