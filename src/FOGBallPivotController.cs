/*
 * Places a pivot inside a circle whose size is scaled from the linked circular slider's radius,
 * and passes Reset on to that slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class FOGBallPivotController : MonoBehaviour {

	[SerializeField]
   private FOGCircularSlider circularSlider;
   public float radius = 0.75f;
   private Vector3 startPosition = Vector3.zero;
	
	void Start () {
	   startPosition = transform.position;
	   // Turns the fraction into a distance: 0.75 with a slider radius of 80 gives 60. The slider
	   // sets its radius in Awake, which runs before this Start.
	   radius *= circularSlider.radius;
	}
	
    public void SetPosition(Vector3 localPosition) {
		transform.localPosition = radius*localPosition;
	}
	
	public void Reset() {
		circularSlider.Reset();
	}
}
