using UnityEngine;

/// <summary>
/// The computer opponent: when it is not the player's turn and the balls have stopped, it places
/// the cue ball if in hand, aims one of its balls at a pocket, less exactly the lower its skill,
/// and shoots.
/// </summary>
public class LogicAI : MonoBehaviour {
	public float thinkTime = 1.5f;
	// Aiming error at skill 1, in degrees.
	public float maxAimError = 6f;
	// How far behind the ghost ball it places the cue ball, in ball radii.
	public float placeDistance = 4f;

	float turnStart = -1f;

	void Update() {
		MultiplayerManager multiplayerManager = MultiplayerManager.instance;
		CueController cue = InGameScreen.cueController;
		if (!multiplayerManager.playWithAI || !ServerController.serverController || ServerController.serverController.isMyQueue
			|| !multiplayerManager.gameManager || !multiplayerManager.gameManager.playing || !cue || !cue.allIsSleeping)
		{
			turnStart = -1f;
			return;
		}
		if (turnStart < 0f)
			turnStart = Time.time;
		if (Time.time - turnStart < thinkTime)
			return;
		turnStart = -1f;

		// The ghost-ball aim with the smallest cut; with the ball in hand, a straight shot at the ball
		// nearest a pocket.
		int group = cue.gameManager.ShooterGroup();
		Vector3 start = cue.ballController.transform.position;
		Vector3 ghost = start;
		Vector3 line = Vector3.zero;
		float best = float.MinValue;
		foreach (BallController ball in cue.ballControllers)
		{
			if (ball.ballIsOut || !cue.gameManager.IsTarget(ball, group))
				continue;
			foreach (Vector3 pocket in cue.pockets)
			{
				Vector3 toPocket = pocket - ball.transform.position;
				toPocket.y = 0f;
				Vector3 toGhost = ball.transform.position - toPocket.normalized * 2f * cue.ballRadius - start;
				toGhost.y = 0f;
				float score = cue.ballInHand ? -toPocket.magnitude : Vector3.Dot(toGhost.normalized, toPocket.normalized);
				if (score > best)
				{
					best = score;
					ghost = start + toGhost;
					line = toPocket.normalized;
				}
			}
		}
		if (cue.ballInHand)
			cue.PlaceCueBall(ghost - line * placeDistance * cue.ballRadius);
		Vector3 aim = ghost - cue.ballController.transform.position;
		aim = Quaternion.Euler(0f, Random.Range(-1f, 1f) * maxAimError / multiplayerManager.AISkill, 0f) * aim;
		cue.Shot(aim, Random.Range(0.5f, 0.9f), Vector2.zero);
	}
}
