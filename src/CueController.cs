using UnityEngine;

public class CueController : MonoBehaviour {
	public BallController ballController;
	public BallController[] ballControllers;
	public float ballRadius;
	public GameObject collisionSphere;
	public Camera currentCamera;
	public FOGGameManager gameManager;

	public float cueMaxDisplacement = 1f;
	[System.NonSerialized] public float cueDisplacement;
	[System.NonSerialized] public bool cueForceisActive;
	[System.NonSerialized] public bool inTouchForceSlider;
	[System.NonSerialized] public bool allIsSleeping = true;
	[System.NonSerialized] public bool isTutorial;

	public void SetCamera(bool _3D) {
	}

	public void PracticeRestart() {
	}
}
