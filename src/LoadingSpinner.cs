/*
 * Animates a spinner by stepping through nine fixed poses, one every frameTime seconds. Each pose
 * turns it 40 degrees further about Z and offsets it slightly from the position it had at Start.
 */
using UnityEngine;

public class LoadingSpinner : MonoBehaviour {

	public float frameTime = 0.075f;

	float rotateTimer = 0.0f;
	float rotatePosition = 0;
	/// <summary>
	/// Captured once in Start; every pose is set relative to it, so outside moves to the transform
	/// are overwritten each frame.
	/// </summary>
	Vector3 pos;

	// Use this for initialization
	void Start () {
		pos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		rotateTimer += Time.deltaTime;

		if (rotateTimer >= frameTime) {
			// Resetting to zero instead of subtracting frameTime drops the leftover time, so a
			// long frame still advances only one pose.
			rotateTimer = 0.0f;
			rotatePosition += 1;
		}

		// Wraps pose 9 back to 0, so a full turn takes nine steps: at the default 0.075 s that is
		// about 0.675 s.
		if (rotatePosition == 9)
			rotatePosition = 0;

		if (rotatePosition == 0) {
			transform.rotation = Quaternion.Euler(0, 0, 0);
			transform.position = new Vector3(pos.x + 0.012f, pos.y ,pos.z);
		}

		if (rotatePosition == 1) {
			transform.rotation = Quaternion.Euler(0, 0, 40);
			transform.position = new Vector3(pos.x + 0.011f, pos.y ,pos.z);
		}

		if (rotatePosition == 2) {
			transform.rotation = Quaternion.Euler(0, 0, 80);
			transform.position = new Vector3(pos.x + 0.012f, pos.y ,pos.z);
		}

		if (rotatePosition == 3) {
			transform.rotation = Quaternion.Euler(0, 0, 120);
			transform.position = new Vector3(pos.x + 0.010f, pos.y ,pos.z);
		}

		if (rotatePosition == 4) {
			transform.rotation = Quaternion.Euler(0, 0, 160);
			transform.position = new Vector3(pos.x + 0.008f, pos.y ,pos.z);
		}

		if (rotatePosition == 5) {
			transform.rotation = Quaternion.Euler(0, 0, 200);
			transform.position = new Vector3(pos.x + 0.004f, pos.y ,pos.z);
		}

		if (rotatePosition == 6) {
			transform.rotation = Quaternion.Euler(0, 0, 240);
			// Poses 6 to 8 also drop y by 0.005 on top of the x offset.
			transform.position = new Vector3(pos.x + 0.005f, pos.y - 0.005f ,pos.z);
		}

		if (rotatePosition == 7) {
			transform.rotation = Quaternion.Euler(0, 0, 280);
			transform.position = new Vector3(pos.x + 0.008f, pos.y - 0.005f ,pos.z);
		}

		if (rotatePosition == 8) {
			transform.rotation = Quaternion.Euler(0, 0, 320);
			transform.position = new Vector3(pos.x + 0.011f, pos.y - 0.005f ,pos.z);
		}
	}
}
