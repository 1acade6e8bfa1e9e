/*
 * Tweens a UI element's scale, anchored position, alpha or colour between From and To over
 * animationTime seconds. Trigger flips the direction and restarts the clock. Update interpolates
 * forward (From to To) or in reverse (To to From) each frame and applies the result according to
 * AnimationType. When a reverse run ends with a Close pending, it notifies notifyOnClose and
 * deactivates the object. When a forward run ends, it notifies notifyOnFinish once. With
 * singleCycleInterval set, the animation closes itself after that extra delay. With cyclical set,
 * each finished run triggers the next, so the animation ping-pongs.
 */
using UnityEngine;
using UnityEngine.UI;

public class FOGAnimation : MonoBehaviour {
	public enum AnimationTransform {
		Translate,
		Scale,
		Alpha,
		Colour,
	}
	public AnimationTransform AnimationType = AnimationTransform.Scale;
	public Vector3 From = Vector3.zero;
	public Vector3 To = Vector3.one;
	public bool useEditorTransform = true;
	/// <summary>
	/// Holds the last interpolated value. Alpha reads only x, and Colour reads x, y and z as RGB.
	/// </summary>
	public Vector3 CurrentTransform;
	
	protected RectTransform containerRT;
	protected float animationStart;
	[SerializeField] protected bool Reverse;
	public bool PlayOnEnable;
	protected bool mustClose;
	public GameObject notifyOnClose;
	public GameObject notifyOnFinish;
	public bool destroyObjectOnFinish;
	public bool destroyScriptOnFinish;
	public bool cyclical;
	
	[Header("")]
	public float animationTime = 0.5f;
	public float singleCycleInterval;
	protected bool stop;
	
	/// <summary>
	/// Interpolation always starts from an endpoint, not from CurrentTransform, so triggering
	/// mid-run makes the next frame jump to the opposite endpoint.
	/// </summary>
	public void Trigger()
	{
		Reverse=!Reverse;
		animationStart = Time.time;
		stop = false;
	}
	
	void OnEnable()
	{
		mustClose = false;
		containerRT = gameObject.GetComponent<RectTransform>();
		
		// Only Scale and Translate take From from the editor transform; Alpha and Colour keep the
		// serialized From.
		switch(AnimationType) {
		case AnimationTransform.Scale:
			if(useEditorTransform)
				From = containerRT.localScale;
			containerRT.localScale = From;
			break;
			
		case AnimationTransform.Translate:
			
			if(useEditorTransform)
				From = containerRT.anchoredPosition;
			containerRT.anchoredPosition = From;
			break;
		}
		
		// Without PlayOnEnable, the clock is set two durations back and the direction to reverse.
		// The first Update then clamps to From and treats the reverse run as already finished.
		animationStart = PlayOnEnable ? Time.time : Time.time - 2*animationTime;
		Reverse = PlayOnEnable ? false : true;
		stop = false;
	}
	
	void Update()
	{
		if(stop)
			return;
		
		Graphic gfx = GetComponent<Graphic>();
		
		if(Reverse)
		{
			// Vector3.Lerp clamps t to the range 0 to 1, so once the duration has passed the value
			// stays at From.
			CurrentTransform = Vector3.Lerp(To,From,(Time.time-animationStart)/animationTime);
			switch(AnimationType) {
				case AnimationTransform.Scale:
					containerRT.localScale = CurrentTransform;
					break;
				case AnimationTransform.Translate:
					containerRT.anchoredPosition = CurrentTransform;
					break;
				case AnimationTransform.Alpha:
					if(gfx) {
						Color c = gfx.color;
						c.a = CurrentTransform.x;
						gfx.color = c;
					}
					break;
				case AnimationTransform.Colour:
					if(gfx) {
						gfx.color = new Color(CurrentTransform.x,CurrentTransform.y,CurrentTransform.z,gfx.color.a);
					}
					break;
			}
			
			// This block runs on every frame after the duration until Trigger restarts the clock
			// or the object is deactivated or destroyed.
			if(Time.time-animationStart > animationTime)
			{
				if(mustClose)
				{
					if(notifyOnClose)
						notifyOnClose.SendMessage("OnFOGAnimationClose");
					gameObject.SetActive(false);
				}
					
				
                if(destroyObjectOnFinish) {
					Destroy(gameObject);
				}
                else if(destroyScriptOnFinish) {
					Destroy(this);
				}
				
				if(cyclical)
					Trigger();
			}
		}
		else
		{
			CurrentTransform = Vector3.Lerp(From,To,(Time.time-animationStart)/animationTime);
			
			switch(AnimationType) {
			case AnimationTransform.Scale:
				containerRT.localScale = CurrentTransform;
				break;
			case AnimationTransform.Translate:
                containerRT.anchoredPosition = CurrentTransform;
				break;
			case AnimationTransform.Alpha:
				if(gfx) {
					Color c = gfx.color;
					c.a = CurrentTransform.x;
					gfx.color = c;
				}
				break;
			case AnimationTransform.Colour:
				if(gfx) {
					gfx.color = new Color(CurrentTransform.x,CurrentTransform.y,CurrentTransform.z,gfx.color.a);
				}
				break;
			}
			
			if(Time.time-animationStart > animationTime)
			{
				if(notifyOnFinish) { 
					notifyOnFinish.SendMessage("OnFOGAnimationClose");
					// Cleared so the finish message is sent only once, even though this block
					// repeats every frame.
					notifyOnFinish = null;
				}

                if(destroyObjectOnFinish) {
					Destroy(gameObject);
                }
                else if(destroyScriptOnFinish) {
					Destroy(this);
				}
				if(cyclical && singleCycleInterval==0) {
					Trigger();
				}
				
				// Example: with animationTime 0.5 and singleCycleInterval 2, the element holds at
				// To until 2.5 seconds after the start. Close then reverses it to From and
				// deactivates it.
				if(singleCycleInterval != 0 && Time.time-animationStart
				   >
				   animationTime + singleCycleInterval) {
					Close();
				}
			}
			
		}
	}
	
	public void Close()
	{
		Reverse = true;
		animationStart = Time.time;
		mustClose = true;
	}
	
	public void Stop()
	{
		stop = true;
	}
	
	/// <summary>
	/// Judges only by time. It returns false for cyclical or interval animations and ignores both
	/// direction and Stop.
	/// </summary>
	public bool isFinished()
	{
		if(cyclical)
			return false;
		if(singleCycleInterval != 0) {
			return false;
		}
		
		return Time.time > animationStart+animationTime;
	}
}
