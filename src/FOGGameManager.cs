using UnityEngine;

/// <summary>
/// Applies the 8-ball rules when the balls stop after a shot.
/// </summary>
public class FOGGameManager : MonoBehaviour {
	public bool needToChangeQueue;
	public bool needToForceChangeQueue;
	public bool setMoveInTable;
	public string gameInfoErrorText;
	public bool mainBallIsOut;
	public bool playerDisconnected;
}
