using UnityEngine;

public class BallController : MonoBehaviour {
	public int id;
	public Vector3 initialPosition;
	public bool ballIsOut;
}
