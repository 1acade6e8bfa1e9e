// Stands in for UnityEngine.EventSystems: pointer events reach the handlers on the object they are sent to.
using System;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	// UI components live on a RectTransform.
	public class UIBehaviour : MonoBehaviour
	{
		internal override void OnAttach() { gameObject.MakeRect(); }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		/// <summary>
		/// Enabling makes this the current system, but disabling leaves current unchanged here;
		/// Unity drops a disabled system from current.
		/// </summary>
		internal override void EngineEnable() { current = this; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped here; Unity keeps it on the event data.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);

		// Every active, enabled component of the target that handles T; an exception is logged.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
				if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
				{
					any = true;
					try { functor(handler, eventData); }
					catch (Exception e) { Debug.LogException(e); }
				}
			return any;
		}
	}
}
