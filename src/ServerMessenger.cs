using UnityEngine;

/// <summary>
/// Carries the shots between the two sides of a match with a human opponent.
/// </summary>
public class ServerMessenger : MonoBehaviour {
	public void FindCueController() {
	}
}
