using UnityEngine;

/// <summary>
/// The view camera: _2D looks down on the table orthographically; for the 3D view it moves to the
/// pose of the 3D camera and turns perspective, over a short transition.
/// </summary>
public class CameraProjectionChange : MonoBehaviour {
	public Camera _2D;
	public Camera _3D;
	public float transitionTime = 0.5f;

	Vector3 position2D;
	Quaternion rotation2D;
	bool is3D;
	float changeEnd;

	void Awake() {
		position2D = _2D.transform.position;
		rotation2D = _2D.transform.rotation;
		_2D.fieldOfView = _3D.fieldOfView;
		_3D.enabled = false;
	}

	public void Change(bool to3D) {
		if (to3D == is3D)
			return;
		is3D = to3D;
		changeEnd = Time.time + transitionTime;
	}

	public bool isChanging() {
		return Time.time < changeEnd;
	}

	void LateUpdate() {
		float t = 1f - Mathf.Clamp01((changeEnd - Time.time) / transitionTime);
		if (!is3D)
			t = 1f - t;
		_2D.transform.position = Vector3.Lerp(position2D, _3D.transform.position, t);
		_2D.transform.rotation = Quaternion.Lerp(rotation2D, _3D.transform.rotation, t);
		_2D.orthographic = t == 0f;
	}
}
