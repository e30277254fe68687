/*
 * Plays the level's tool animations and counts finished items, setting STEP flags on
 * Level17PageManager when a task is done. Each sweep with the besom removes one rubbish item;
 * after the third, OnRubbishToolBack is hooked to the drag-return tween and sets STEP_1. Duster
 * contact fades a smirch a little per call; the third removed smirch hooks OnToolDusterBack, which
 * sets STEP_2. The third placed book sets STEP_3 directly. Each completion restarts the UI
 * controller's StartClean. Init also loads the chain, gem and pendant images from streaming assets
 * into the story controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 游戏中一些动画表现
/// </summary>
public class Level17PageViewController : BaseView
{
	/// <summary>
	/// 主角到点后显示的,得到的圆珠项链部件图片.
	/// </summary>
	[Space]
	public Transform good;
	[Space]
	public Transform bad;
    public SpriteRenderer piano;
    public SpriteRenderer box;
    public SpriteRenderer[] smirch;
    /// <summary>
    /// Grows by 0.0055 per duster call. From full alpha a smirch needs 66 calls (1 - 66 × 0.015 =
    /// 0.01 ≤ 0.02), adding about 0.36, so three smirches pass 1.0.
    /// </summary>
    public float cleanCompleteRate = 0;
    /// <summary>
    /// Each counter fires its task's completion exactly when it reaches 3.
    /// </summary>
    int m_cleanCount;
    int m_RubbishCount;
    int m_bookCount;

    public void Init()
	{
		OnLoadNecklace();
	}

    public void ShowLisa() {
    }

    /// <summary>
    /// The tool is disabled so it stops triggering. Its drag target moves next to the rubbish, then
    /// wiggles ±10° six times, for a total sequence of 1.4 s. BlockLayer2 blocks other input until
    /// the sequence completes.
    /// </summary>
    public void OnHoverRubbish(CollisionTriggerTool tool)
    {
        tool.enabled = false;
        tool.SetDragEnable(false);
        Vector3 offset = tool.drager.originToTriggerOffset;
        Transform target = tool.drager.dragTarget;
        Sequence seq = DOTween.Sequence();
        seq.Append(target.DOMove(tool.currentCollider.transform.position + offset + new Vector3(0.25f, 0.4f), 0.2f));
        seq.AppendCallback(()=> {
            AudioManager.Instance.PlaySoundEffect("lv5/blusher_use");
        });
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, 10), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, -10), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, 10), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, -10), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, 10), 0.2f));
        seq.Append(target.DOLocalRotate(new Vector3(0, 0, -10), 0.2f));
        seq.Play();
        tool.HideDraggingTip();
        target.GetComponentInChildren<ParticleSystem>().Play();
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        // The delay is 1.4 - 0.2 = 1.2 s, so the rubbish starts sliding off during the last
        // wiggle.
        sr.transform.DOLocalMoveX(-5.5f, 0.75f).SetDelay(seq.Duration() - 0.2f).SetEase(Ease.InOutQuad);
        // Captured now because the collider's object is destroyed inside the completion callback.
        var rubbishPos = tool.currentCollider.transform.position;
        BlockLayer.Show("BlockLayer2");
        seq.OnComplete(() => {
            Level17PageManager.Instance.quanpingsmallParticle.transform.position = rubbishPos;
            Level17PageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            target.GetComponentInChildren<ParticleSystem>().Stop();
            Destroy(tool.currentCollider.gameObject);
            tool.enabled = false;
            tool.SetDragEnable(true);
            tool.enabled = true;

            tool.drager.BackPosition();
            m_RubbishCount++;
            if (m_RubbishCount == 3)
            {
                AudioManager.Instance.PlaySoundEffect("Level17/besom2");
                // Removing before adding keeps exactly one subscription.
                tool.drager.OnTweenOverAction -= OnRubbishToolBack;
                tool.drager.OnTweenOverAction += OnRubbishToolBack;
            }
            BlockLayer.Remove(0);
            Destroy(sr.gameObject);
        });
    }

    /// <summary>
    /// Runs once the besom's return tween ends and unsubscribes itself, so it fires only once. It
    /// slides the tool off to world x 8, sets STEP_1 and restarts StartClean, which then presents
    /// the duster.
    /// </summary>
    private void OnRubbishToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnRubbishToolBack;
        drager.transform.DOMoveX(8, 1.0f);
        Level17PageManager.Instance.STEP_1 = true;
        Level17PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.StartClean());
    }

    /// <summary>
    /// Snaps the dragged book onto its slot in 0.4 s, reveals the slot's sprite, reparents the drag
    /// target under the tool and hides the tool's object. After the third book, STEP_3 is set, so
    /// StartClean calls HideBookshelf.
    /// </summary>
    public void OnHoverBook(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        Transform target = tool.drager.dragTarget;
        target.DOMove(tool.currentCollider.transform.position, 0.4f).OnComplete(() => {
            Level17PageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            Level17PageManager.Instance.togetherParticle.Play();
            tool.currentCollider.transform.GetComponent<SpriteRenderer>().enabled = true;
            tool.drager.dragTarget.SetParent(tool.transform);
            tool.gameObject.SetActive(false);
            m_bookCount++;
            if (m_bookCount == 3)
            {
                Level17PageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/magic");
                Level17PageManager.Instance.STEP_3 = true;
                Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.StartClean());
            }
            BlockLayer.Remove(0);
        });
    }

    public void OnHoverDuster(CollisionTriggerTool tool)
    {
        // Fades the SpriteRenderer on the collider or its nearest parent by 0.015 alpha per call.
        SpriteRenderer currentSr = tool.currentCollider.transform.GetComponentInParent<SpriteRenderer>();
        Color color = currentSr.color;
        color.a -= 0.015f;
        currentSr.color = color;
        cleanCompleteRate += 0.0055f;
        if (color.a <= 0.02f)
        {
            Level17PageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            Level17PageManager.Instance.togetherParticle.Play();
            // Destroying the collider removes the cleaned spot from further hovering.
            Destroy(tool.currentCollider.gameObject);
            m_cleanCount++;
            if (m_cleanCount == 3)
            {
                AudioManager.Instance.PlaySoundEffect("Level17/duster2");
                tool.drager.OnTweenOverAction -= OnToolDusterBack;
                tool.drager.OnTweenOverAction += OnToolDusterBack;
            }
        }
    }

    /// <summary>
    /// Like OnRubbishToolBack, but it also disables the drag before sliding the duster away and
    /// sets STEP_2.
    /// </summary>
    private void OnToolDusterBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolDusterBack;
        drager.enabled = false;
        drager.transform.DOMoveX(8, 1.0f);
        Level17PageManager.Instance.STEP_2 = true;
        Level17PageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/magic");
        Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.StartClean());
    }

	/// <summary>
	/// Waits for the request, then builds a sprite from the whole texture with a centred pivot at
	/// 100 pixels per unit. The callback runs whether or not a sprite was made, and the request is
	/// disposed afterwards.
	/// </summary>
	public IEnumerator LoadTexture(string url, SpriteRenderer sr, System.Action callBack = null) {
		WWW www = new WWW (url);
		yield return www;
		if (www.isDone) {
			Texture2D tex = www.textureNonReadable;
			sr.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
		}
        if (callBack != null)
            callBack();
		www.Dispose ();
	}

    /// <summary>
    /// The chain and gem files are chosen by UnlockManager indices, while the pendant uses one
    /// fixed file. The three loads run as separate coroutines, so they may finish in any order.
    /// </summary>
    public void OnLoadNecklace()
    {
        string url = ResManager.streamingAssetPath + "necklacedesign/chain/" + UnlockManager.chainIndex + ".png";
        StartCoroutine(LoadTexture(url, Level17PageManager.Instance.storyController.chain));

        url = ResManager.streamingAssetPath + "necklacedesign/gem/" + UnlockManager.gemIndex + ".png";
        StartCoroutine(LoadTexture(url, Level17PageManager.Instance.storyController.gem));

        url = ResManager.streamingAssetPath + "necklacedesign/mineral6.png";
        StartCoroutine(LoadTexture(url, Level17PageManager.Instance.storyController.pendant));
    }
}
