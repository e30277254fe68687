using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// A stack of input-blocking overlays. Show pushes a new one, and Remove destroys the newest. Calls
/// must be paired, or a different caller's layer is removed.
/// </summary>
public class BlockLayer : MonoBehaviour {
    private static List<BlockLayer> blocks = new List<BlockLayer>();

    private void Awake()
    {
        blocks.Add(this);
    }

    /// <summary>
    /// A layer destroyed with its scene leaves the stack, so Remove takes a live one.
    /// </summary>
    private void OnDestroy()
    {
        blocks.Remove(this);
    }

    public static void Show(string name = "BlockLayer2")
    {
        Instantiate<BlockLayer>(Resources.Load<BlockLayer>(name));
    }

    /// <summary>
    /// If nothing is on the stack, this does nothing.
    /// </summary>
    public static void Remove(float delay = 0f)
    {
        if (blocks.Count > 0)
        {
            BlockLayer b = blocks[blocks.Count - 1];
            blocks.RemoveAt(blocks.Count - 1);
            if (delay > 0f)
                Destroy(b.gameObject, delay);
            else
                Destroy(b.gameObject);
        }
    }
}
