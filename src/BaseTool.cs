using UnityEngine;

/// <summary>
/// A tool of a mini-game.
/// </summary>
public class BaseTool : MonoBehaviour
{
}
