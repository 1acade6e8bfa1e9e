/*
 * A touch-only power slider for the cue. Awake disables it on non-touch devices. MoveForceSlider
 * turns the slider value into the cue controller's displacement, but only while all balls are at
 * rest and it is the player's turn. Pointer enter and pointer down flag that the force slider is
 * in use and block cue rotation. Pointer up and pointer exit clear the flag and restore rotation
 * on the player's turn. Pointer up also resets the slider to startValue at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FOGCueForce : MonoBehaviour , IPointerDownHandler ,IPointerUpHandler, IPointerEnterHandler,IPointerExitHandler {
   public Slider slider;
   public float cueForceValue;
   [SerializeField]
   private FOGAnimation myAnimation;
   [SerializeField]
   private float startValue = 1;
   float lastTrigger = 0;

	void Awake () {
		if(MultiplayerManager.instance && !MultiplayerManager.instance.isTouchScreen) {
			gameObject.SetActive(false);
			return;
		}

   }
	
	void Start () {
		slider.value = startValue;
	}
	
	public void MoveForceSlider() {
		if(!InGameScreen.cueController.allIsSleeping)
		   return;
		if(ServerController.serverController && !ServerController.serverController.isMyQueue) {
		   return;
		}
		MultiplayerManager.instance.canRotateCue = false;
      InGameScreen.cueController.inTouchForceSlider = true;
      InGameScreen.cueController.cueForceisActive = true;
		cueForceValue=slider.value;
      // Example: a slider value of 0.4 with a cueMaxDisplacement of 2 gives a cueDisplacement of
      // 0.8.
      InGameScreen.cueController.cueDisplacement = InGameScreen.cueController.cueMaxDisplacement*cueForceValue;
	}

	public void Resset() {
		StartCoroutine(WaitAndRessetValue());
	}
	
	/// <summary>
	/// Sets the slider back to startValue only once the current frame has finished.
	/// </summary>
	IEnumerator WaitAndRessetValue () {

	   yield return new WaitForEndOfFrame();
		slider.value = startValue;
	}
	
	public void OnPointerDown(PointerEventData ped) {
	   MultiplayerManager.instance.canRotateCue = false;
	   InGameScreen.cueController.inTouchForceSlider = true;
	}
	
	public void OnPointerUp(PointerEventData ped) {
	   InGameScreen.cueController.inTouchForceSlider = false;
		// Cue rotation is restored only when there is no server or it is the player's turn.
		if(!ServerController.serverController || ServerController.serverController.isMyQueue) {
		   MultiplayerManager.instance.canRotateCue = true;
		}
		Resset();
	}
	
	public void OnPointerEnter(PointerEventData ped) {
	   MultiplayerManager.instance.canRotateCue = false;
	   InGameScreen.cueController.inTouchForceSlider = true;
	}
	
	public void OnPointerExit(PointerEventData ped) {
	   InGameScreen.cueController.inTouchForceSlider = false;
		if(!ServerController.serverController || ServerController.serverController.isMyQueue) {
		   MultiplayerManager.instance.canRotateCue = true;
		}
	}
	
	public void Trigger() {
      // Ignores repeat calls within the same frame. Each FOGAnimation.Trigger flips direction, so
      // two calls in one frame would cancel out.
      if(lastTrigger==Time.time)
         return;
      Debug.Log("Triggering at "+Time.time);
      myAnimation.Trigger();
      lastTrigger = Time.time;
	}
}
