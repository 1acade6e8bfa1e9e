/*
 * Each frame, checks every ball that isn't marked out against the table renderer's bounds,
 * captured once at start. A ball found off the table is moved back to its initial position with
 * its motion cleared. When a server controller exists and it is this side's turn, or the match is
 * against the computer, the game manager is flagged for a forced turn change, ball placement and
 * an error message.
 */
using UnityEngine;

public class KeepBallOnTable : MonoBehaviour {

	public Renderer TableBoundsMesh;
	private Bounds tableBounds;

	// Use this for initialization
	void Start () {
		tableBounds = TableBoundsMesh.bounds;
	}
	
	// Update is called once per frame
	void Update () {
		foreach (BallController ballController in InGameScreen.cueController.ballControllers)
		{
			if (ballController.ballIsOut)
			{
				continue;
			}
			Bounds ball = ballController.gameObject.GetComponent<Renderer>().bounds;
			// Only the x and z extents are compared, so height above or below the table never
			// counts as off the table.
			bool minInside = ball.min.x >= tableBounds.min.x && ball.min.z >= tableBounds.min.z;
			bool maxInside = ball.max.x <= tableBounds.max.x && ball.max.z <= tableBounds.max.z;
			if (!minInside || !maxInside)
			{
				Debug.Log ("Ball "+ballController.id+" is not on the table!");
				ballController.gameObject.transform.position = ballController.initialPosition;
				ballController.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
				ballController.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

				// With no server controller this returns from Update, so balls after this one are
				// not checked until the next frame.
				if (!ServerController.serverController)
					return;
				// Only the side whose turn it is reports it: the player's, or this one for the computer's shot.
				if (ServerController.serverController.isMyQueue || MultiplayerManager.instance.playWithAI)
				{
					InGameScreen.cueController.gameManager.needToChangeQueue = true;
					InGameScreen.cueController.gameManager.needToForceChangeQueue = true;
					InGameScreen.cueController.gameManager.setMoveInTable = true;
					InGameScreen.cueController.gameManager.gameInfoErrorText = "caused a ball to fly off the table";
					InGameScreen.cueController.gameManager.mainBallIsOut = true;
				}
			}
		}
	}
}
