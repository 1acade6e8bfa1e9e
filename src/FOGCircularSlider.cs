/*
 * A virtual joystick. A knob is dragged inside a circle, displacement is reported on two axes in
 * the range -1 to 1, and CircularSliderPress is raised on each drag. Pointer down and drag block
 * cue rotation and cue control in MultiplayerManager; pointer up restores them and zeroes the
 * displacement. With turnBased set, presses and drags are ignored while the server says it is not
 * the player's turn. Update refreshes the centre and keeps cue input blocked while any attached
 * FOGAnimation is away from its From value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class FOGCircularSlider : MonoBehaviour , IPointerDownHandler,IPointerUpHandler,IDragHandler {
   [SerializeField]
   RectTransform touch;
   [SerializeField]
   public float radius = 1.0f;
   public float displacementZ = 0;
   public float displacementX = 0;

   Vector3? centrePosition = null;
   RectTransform myRT;
   protected FOGAnimation[] animations;
	bool isSelected = false;
	public delegate void OnCircularSlider(FOGCircularSlider circularSlider);
	public event OnCircularSlider CircularSliderPress;
	
	public bool turnBased = false;

    void Update() {
       // Refreshed every frame so drags measure from the slider's current position, even while it
       // moves.
       centrePosition = transform.position;
       if(animations != null) {
          foreach(FOGAnimation anim in animations) {
             // Any attached animation away from From blocks cue input on every frame until it
             // returns.
             if(anim.CurrentTransform != anim.From) {
				MultiplayerManager.instance.canRotateCue = false;
				MultiplayerManager.instance.canControlCue = false;
             }
          }
       }
    }

	public void ClearEvents() {
		CircularSliderPress = null;
	}
	
	void Awake () {
	   myRT = gameObject.GetComponent<RectTransform>();
	   // Leaves room for the knob inside the circle: a width of 200 with a knob 40 wide gives a
	   // radius of 80.
	   radius = myRT.rect.width / 2f - touch.rect.width/2f;
	   animations = gameObject.GetComponents<FOGAnimation>();
	}
	
	void Start () {

	}
	
	public void OnPointerDown (PointerEventData ped) {
		if(turnBased) {
			if(ServerController.serverController && !ServerController.serverController.isMyQueue) {
			   return;
			}
		}
      MultiplayerManager.instance.canRotateCue = false;
		MultiplayerManager.instance.canControlCue = false;
		isSelected = true;
	}
	
	public void OnPointerUp (PointerEventData ped) {
      MultiplayerManager.instance.canRotateCue = true;
		// Cue rotation is always restored. Cue control is restored only when there is no server or
		// it is the player's turn.
		if(!ServerController.serverController || ServerController.serverController.isMyQueue) {
			MultiplayerManager.instance.canControlCue = true;
		}
		// Displacement is cleared only when the press was accepted here; a rejected turn-based
		// press leaves isSelected false.
		if(!isSelected)
			return;
		isSelected = false;
		displacementX = 0;
		displacementZ = 0;
	}
	
	public void OnDrag (PointerEventData ped) {
		if(turnBased) {
			if(ServerController.serverController && !ServerController.serverController.isMyQueue) {
			   return;
			}
		}

        MultiplayerManager.instance.canRotateCue = false;
		MultiplayerManager.instance.canControlCue = false;
	    Vector3 displacement = (Vector3)ped.position - centrePosition.Value;
	    // Scales the limit by the larger local scale. Example: radius 80 at scale 1.5 allows 120
	    // units, so a drag 150 units right clamps to 120 and gives a displacementX of 1.
	    displacement = Vector3.ClampMagnitude(displacement,radius*Mathf.Max(myRT.localScale.x,myRT.localScale.y));
		touch.position = centrePosition.Value + displacement;
		
		displacementX = Mathf.Clamp(1f/(radius*Mathf.Max(myRT.localScale.x,myRT.localScale.y)) * displacement.x,-1,1);
		displacementZ = Mathf.Clamp(1f/(radius*Mathf.Max(myRT.localScale.x,myRT.localScale.y)) * displacement.y,-1,1);
		
		if(CircularSliderPress!=null)
			CircularSliderPress(this);
	}

    /// <summary>
    /// Snaps the knob back to the centre but leaves displacementX and displacementZ unchanged.
    /// </summary>
    public void Reset() {
       centrePosition = transform.position;
		   touch.position = centrePosition.Value;
    }
}
