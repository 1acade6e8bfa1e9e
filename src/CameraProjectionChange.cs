using UnityEngine;

public class CameraProjectionChange : MonoBehaviour {
	public Camera _2D;
	public Camera _3D;

	public bool isChanging() {
		return false;
	}
}
