using UnityEngine;

/// <summary>
/// Carries the shots between the two sides of a match with a human opponent.
/// </summary>
public class ServerMessenger : MonoBehaviour {
	CueController cueController;

	public void FindCueController() {
		cueController = FindObjectOfType<CueController>();
	}

	public void SendShot(Vector3 position, Vector3 direction, float power, Vector2 spin) {
		MultiplayerManager.instance.SendRPCToNetworkPlayer("OpponentShot", ServerController.serverController.otherNetworkPlayer, position, direction, power, spin);
	}

	[PunRPC]
	void OpponentShot(Vector3 position, Vector3 direction, float power, Vector2 spin) {
		Debug.Log("Opponent's shot arrived");
		cueController.PlaceCueBall(position);
		cueController.Shot(direction, power, spin);
	}
}
