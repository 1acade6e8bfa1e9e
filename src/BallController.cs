using UnityEngine;

public class BallController : MonoBehaviour {
	public int id;
	public Vector3 initialPosition;
	public bool ballIsOut;

	// The cue ball notes the first ball it hits in a shot, and then gets its follow or draw.
	[System.NonSerialized] public BallController firstHit;
	[System.NonSerialized] public Vector3 follow;

	void Awake() {
		initialPosition = transform.position;
	}

	// Pockets are the only triggers on the table.
	void OnTriggerEnter(Collider other) {
		Debug.Log("Ball " + id + " is in a pocket");
		ballIsOut = true;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		gameObject.SetActive(false);
	}

	void OnCollisionEnter(Collision collision) {
		if (id != 0 || firstHit)
			return;
		firstHit = collision.gameObject.GetComponent<BallController>();
		if (firstHit)
			GetComponent<Rigidbody>().velocity += follow;
	}

	// A ball the cue ball rests against makes no new contact: driven into it, it is hit all the same.
	void OnCollisionStay(Collision collision) {
		if (Vector3.Dot(collision.relativeVelocity, collision.transform.position - transform.position) < 0)
			OnCollisionEnter(collision);
	}
}
