/*
 * Orbits a 3D camera rig from drags on a circular slider. In 3D mode, Update finds the slider
 * named CameraCircularSlider and subscribes Rotate3DCamera to it. Each drag event turns the change
 * in slider displacement into pitch, clamped between minAngle and maxAngle, and yaw, scaled by
 * rotationSpeed.
 */
using UnityEngine;

public class FOGCamera3DController : MonoBehaviour {
    [SerializeField]
    Transform rotator;
    float rotation;

    [SerializeField]
    float rotationSpeed = 5;
    [SerializeField]
    float minAngle = 10;
    [SerializeField]
    float maxAngle = 45;

    FOGCircularSlider camera3dSlider;

	void Start () {
        rotation = rotator.localRotation.x;
	}

    Vector2 lastRotation = Vector2.zero;

    void Update() {
     
        if(!InGameScreen.is3D)
            return;

        // Once the slider is cached this branch is skipped, so the handler is subscribed only
        // once.
        if(!camera3dSlider) {
			GameObject camera3dSliderObject = GameObject.Find("CameraCircularSlider");
			if(!camera3dSliderObject)
				return;
			
            camera3dSlider = camera3dSliderObject.GetComponent<FOGCircularSlider> ();
			
			if(!camera3dSlider)
				return;

			camera3dSlider.CircularSliderPress += Rotate3DCamera;
        }
    }

    void Rotate3DCamera(FOGCircularSlider circularSlider) {
		Vector2 currentRotation = new Vector2(camera3dSlider.displacementX,camera3dSlider.displacementZ);
        Vector2 displacement = currentRotation - lastRotation;
        // The first event and any jump larger than 0.5 on either axis, such as a fresh touch far
        // from the last one, only reset the baseline. This keeps the camera from snapping.
        if(lastRotation == Vector2.zero || Mathf.Abs(displacement.x) > 0.5f || Mathf.Abs(displacement.y) > 0.5f) {
            lastRotation = currentRotation;
            return;
        }

		MultiplayerManager.instance.canControlCue = false;
       Vector3 rotationEuler = rotator.localRotation.eulerAngles;
       // Example: a displacement.y of 0.1 with rotationSpeed 5 adds 0.5 degrees of pitch, then the
       // result is clamped to the range 10 to 45.
       rotationEuler.x = Mathf.Clamp(
                                     rotationEuler.x + displacement.y*rotationSpeed,
                                     minAngle,
                                     maxAngle);
       rotationEuler.y += displacement.x*rotationSpeed;
       rotator.localRotation = Quaternion.Euler(rotationEuler);


        lastRotation = currentRotation;
	}
}
