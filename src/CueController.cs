/*
 * Runs the local side of each shot. Every frame Update checks whether all balls still on the table
 * have stopped, tells the game manager once per shot when they have, then turns pointer input into
 * aiming or cue ball placement and calls Shot when the force slider is let go. Aim keeps a flat
 * unit direction and moves collisionSphere to where the cue ball would first touch a ball.
 * LateUpdate then poses the cue from that aim and the slider pull. Awake needs
 * MultiplayerManager.instance, an InGameScreen in the scene and a ball with id 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cue round the cue ball: aim by dragging on the table, power from the force slider, spin from
/// the spin control; ball in hand; notes when every ball has stopped.
/// </summary>
public class CueController : MonoBehaviour {
	public BallController ballController;
	public BallController[] ballControllers;
	public float ballRadius;
	public GameObject collisionSphere;
	public Camera currentCamera;
	public FOGGameManager gameManager;

	public float cueMaxDisplacement = 1f;
	// Cue ball speed at full power, in ball radii per second.
	public float maxShotSpeed = 100f;
	// Side spin turns the shot by up to this many degrees.
	public float maxSpinAngle = 3f;
	[System.NonSerialized] public float cueDisplacement;
	[System.NonSerialized] public bool cueForceisActive;
	[System.NonSerialized] public bool inTouchForceSlider;
	/// <summary>
	/// Recomputed at the start of each Update; Shot sets it false so readers see the balls as
	/// moving until then.
	/// </summary>
	[System.NonSerialized] public bool allIsSleeping = true;
	[System.NonSerialized] public bool isTutorial;
	[System.NonSerialized] public bool ballInHand;
	[System.NonSerialized] public Vector3 aim = Vector3.forward;
	[System.NonSerialized] public List<Vector3> pockets = new List<Vector3>();

	CameraProjectionChange cameraChange;
	FOGCircularSlider spinSlider;
	FOGBallPivotController spinPivot;
	Vector2 spin;
	Bounds table;
	Vector3 cueRest;
	bool shotInProgress;
	bool movingBall;
	InGameScreen inGameScreen;
	LearnToPlay learnToPlay;
	float tutorialStart;
	int tutorialStep;

	void Awake() {
		ballControllers = GetComponentsInChildren<BallController>();
		foreach (BallController ball in ballControllers)
		{
			if (ball.id == 0)
				ballController = ball;
		}
		// Half the cue ball's world-space width. With several balls of id 0, the last one found is
		// the cue ball.
		ballRadius = ballController.GetComponent<Renderer>().bounds.extents.x;
		gameManager = MultiplayerManager.instance.gameManager;
		isTutorial = MultiplayerManager.instance.tutorialMode;
		cameraChange = GetComponentInChildren<CameraProjectionChange>();
		currentCamera = cameraChange._2D;
		GameObject spinControl = FindObjectOfType<InGameScreen>().spinControl;
		spinSlider = spinControl.GetComponentInChildren<FOGCircularSlider>();
		spinPivot = spinControl.GetComponentInChildren<FOGBallPivotController>();
		spinSlider.CircularSliderPress += OnSpin;

		// The pockets are the triggers; a placed cue ball stays between them.
		foreach (Collider pocket in GetComponentsInChildren<Collider>())
		{
			if (pocket.isTrigger)
				pockets.Add(pocket.transform.position);
		}
		// Needs at least one trigger. The placement area is the pockets' bounding box shrunk by
		// three ball radii: pockets at x -20 and 20 with radius 1 give x -17 to 17.
		Vector3 min = pockets[0];
		Vector3 max = pockets[0];
		foreach (Vector3 pocket in pockets)
		{
			min = Vector3.Min(min, pocket);
			max = Vector3.Max(max, pocket);
		}
		table.SetMinMax(min + Vector3.one * 3f * ballRadius, max - Vector3.one * 3f * ballRadius);

		// The mean of all ball positions, cue ball included; the first aim points at it.
		Vector3 rack = Vector3.zero;
		foreach (BallController ball in ballControllers)
			rack += ball.transform.position / ballControllers.Length;
		Aim(rack - ballController.transform.position);
	}

	void Start() {
		cueRest = FOGGame.me.RealCue.transform.localPosition;
		inGameScreen = FindObjectOfType<InGameScreen>();
		learnToPlay = inGameScreen.TutorialModeOverlay.GetComponent<LearnToPlay>();
		// The tutorial's steps follow the player once its first step shows.
		tutorialStart = Time.time + LearnToPlay.WAIT;
	}

	void OnDestroy() {
		spinSlider.CircularSliderPress -= OnSpin;
	}

	void OnSpin(FOGCircularSlider slider) {
		spin = new Vector2(slider.displacementX, slider.displacementZ);
		spinPivot.SetPosition(spin);
	}

	public void SetCamera(bool _3D) {
		cameraChange.Change(_3D);
	}

	void Update() {
		// This runs before input handling, so input is ignored while any ball rolls, and
		// shotInProgress makes OnBallsStopped fire once per shot.
		allIsSleeping = true;
		foreach (BallController ball in ballControllers)
		{
			if (!ball.ballIsOut && !ball.GetComponent<Rigidbody>().IsSleeping())
				allIsSleeping = false;
		}
		if (shotInProgress && allIsSleeping)
		{
			shotInProgress = false;
			gameManager.OnBallsStopped();
			if (isTutorial)
			{
				learnToPlay.Step5();
				inGameScreen.OnPracticeFinished();
			}
		}
		// Without a ServerController, input is always read; in a match, only on the local player's
		// turn.
		if (!allIsSleeping || (ServerController.serverController && !ServerController.serverController.isMyQueue))
			return;
		bool tutorial = isTutorial && Time.time >= tutorialStart;

		Vector3 point = TablePoint(Input.mousePosition);
		// A press counts as moving the ball only with ball in hand and within three radii of the
		// cue ball; any other press aims.
		if (Input.GetMouseButtonDown(0))
			movingBall = ballInHand && Vector3.Distance(point, ballController.transform.position) < 3f * ballRadius;
		if (Input.GetMouseButton(0))
		{
			if (movingBall)
			{
				PlaceCueBall(point);
			}
			else if (MultiplayerManager.instance.canRotateCue)
			{
				Aim(point - ballController.transform.position);
				if (tutorial && tutorialStep < 2)
				{
					tutorialStep = 2;
					learnToPlay.Step2();
				}
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			movingBall = false;
			if (tutorial && tutorialStep == 2)
			{
				tutorialStep = 3;
				learnToPlay.Step3();
			}
		}

		// The tutorial advances only in order: aim (2), release (3), force slider (4).
		if (cueForceisActive && tutorial && tutorialStep == 3)
		{
			tutorialStep = 4;
			learnToPlay.Step4();
		}
		// Letting the force slider go shoots.
		if (cueForceisActive && !inTouchForceSlider)
		{
			cueForceisActive = false;
			// Power is the pull fraction: 0.5 of 1 gives 0.5. The pull resets even when no shot is
			// allowed.
			if (cueDisplacement > 0f && MultiplayerManager.instance.canControlCue)
				Shot(aim, cueDisplacement / cueMaxDisplacement, spin);
			cueDisplacement = 0f;
		}
	}

	void LateUpdate() {
		Transform cueParent = FOGGame.me.CueParent;
		cueParent.position = ballController.transform.position;
		// Yaw from atan2(x, z): aim (0,0,1) gives 0°, (1,0,0) gives 90°.
		cueParent.rotation = Quaternion.Euler(0f, Mathf.Atan2(aim.x, aim.z) * Mathf.Rad2Deg, 0f);
		FOGGame.me.RealCue.transform.localPosition = cueRest - Vector3.forward * cueDisplacement;
	}

	// Where the pointer meets the table's plane at the height of the cue ball.
	Vector3 TablePoint(Vector3 screenPoint) {
		Vector3 near = currentCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f));
		Vector3 far = currentCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 2f));
		// Two points on the pointer ray, at depths 1 and 2, are extended to the cue ball's height:
		// near.y 10, far.y 9 and ball y 0 give a factor of 10.
		return near + (far - near) * ((ballController.transform.position.y - near.y) / (far.y - near.y));
	}

	public void Aim(Vector3 direction) {
		direction.y = 0f;
		if (direction == Vector3.zero)
			return;
		aim = direction.normalized;

		// The nearest ball on the aimed cue ball's path.
		Vector3 start = ballController.transform.position;
		float distance = 100f * ballRadius;
		foreach (BallController ball in ballControllers)
		{
			if (ball == ballController || ball.ballIsOut)
				continue;
			Vector3 toBall = ball.transform.position - start;
			float along = Vector3.Dot(toBall, aim);
			float across = (toBall - aim * along).sqrMagnitude;
			// A ball ahead whose centre is less than two radii off the line gets touched. With r
			// 1, a ball 10 ahead and 1 aside touches at 10 − √3 ≈ 8.27.
			if (along > 0f && across < 4f * ballRadius * ballRadius)
				distance = Mathf.Min(distance, along - Mathf.Sqrt(4f * ballRadius * ballRadius - across));
		}
		collisionSphere.transform.position = start + aim * distance;
	}

	public void PlaceCueBall(Vector3 position) {
		// Never on another ball: the first clear spot on a spiral out from the one asked for.
		Vector3 asked = position;
		for (int n = 1; ; n++)
		{
			position.x = Mathf.Clamp(position.x, table.min.x, table.max.x);
			position.y = ballController.transform.position.y;
			position.z = Mathf.Clamp(position.z, table.min.z, table.max.z);
			if (System.Array.TrueForAll(ballControllers, ball => ball == ballController || ball.ballIsOut || Vector3.Distance(ball.transform.position, position) >= 2f * ballRadius))
				break;
			// Candidates turn 137.5° each step at 0.5·r·√n from the asked spot: n 1 gives 0.5r, n
			// 4 gives r.
			position = asked + Quaternion.Euler(0f, n * 137.5f, 0f) * Vector3.forward * Mathf.Sqrt(n) * 0.5f * ballRadius;
		}
		ballController.transform.position = position;
		Aim(aim);
	}

	public void Shot(Vector3 direction, float power, Vector2 shotSpin) {
		Debug.Log("Shot with power " + power + " and spin " + shotSpin);
		ServerController server = ServerController.serverController;
		// Only the side whose turn it is sends, so a shot replayed from a message is not sent
		// back.
		if (server && server.isMyQueue)
			server.serverMessenger.SendShot(ballController.transform.position, direction, power, shotSpin);
		Aim(direction);
		// Side spin x turns the shot by x·maxSpinAngle degrees. With power 0.5 and radius 0.03,
		// the speed is 0.5·100·0.03 = 1.5.
		Vector3 velocity = Quaternion.Euler(0f, shotSpin.x * maxSpinAngle, 0f) * aim * power * maxShotSpeed * ballRadius;
		ballController.GetComponent<Rigidbody>().velocity = velocity;
		// BallController adds this at first contact with a ball; negative y pulls the cue ball
		// back.
		ballController.follow = velocity * shotSpin.y * 0.5f;
		ballController.firstHit = null;

		ballInHand = false;
		FOGGame.me.ShowHand(null);
		Destroy(FOGGame.me.glowInstance);
		gameManager.OnShot();
		shotInProgress = true;
		allIsSleeping = false;
		spin = Vector2.zero;
		spinPivot.SetPosition(Vector3.zero);
		spinPivot.Reset();
		if (isTutorial)
			learnToPlay.OnShot();
	}

	/// <summary>
	/// Reactivates the ball, stopped, where it stood at its Awake.
	/// </summary>
	public void ReturnBall(BallController ball) {
		ball.ballIsOut = false;
		ball.gameObject.SetActive(true);
		ball.transform.position = ball.initialPosition;
		ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public void PracticeRestart() {
		foreach (BallController ball in ballControllers)
			ReturnBall(ball);
		ballInHand = false;
		shotInProgress = false;
		FOGGame.me.ShowHand(null);
		Destroy(FOGGame.me.glowInstance);
		Aim(aim);
	}
}
