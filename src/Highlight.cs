using UnityEngine;

/// <summary>
/// The column highlight under a steered block; Board shows it through its Renderer and places it.
/// </summary>
public class Highlight : MonoBehaviour {
}
