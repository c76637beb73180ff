using UnityEngine;

/// <summary>
/// Sits on the level text and holds the sounds that Character plays. While activated is true, the
/// retry button stays hidden.
/// </summary>
public class menuControl : MonoBehaviour {
	public AudioClip clip1, clip2, clip3, clip4, bounceClip, killClip;
	public bool activated;
}
