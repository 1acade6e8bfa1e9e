// Stands in for UnityEngine.EventSystems: pointer events reach the handlers on the object they are sent to.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	// UI components live on a RectTransform.
	public class UIBehaviour : MonoBehaviour
	{
		internal override void OnAttach() { gameObject.MakeRect(); }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		internal override void EngineEnable() { current = this; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use() { used = true; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int pointerId { get; set; }
		public InputButton button { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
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

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag }

	// Calls its entries' listeners for the pointer events sent to its object.
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();

		void Fire(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data);
		}
		public void OnPointerEnter(PointerEventData eventData) { Fire(EventTriggerType.PointerEnter, eventData); }
		public void OnPointerExit(PointerEventData eventData) { Fire(EventTriggerType.PointerExit, eventData); }
		public void OnPointerDown(PointerEventData eventData) { Fire(EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp(PointerEventData eventData) { Fire(EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick(PointerEventData eventData) { Fire(EventTriggerType.PointerClick, eventData); }
		public void OnDrag(PointerEventData eventData) { Fire(EventTriggerType.Drag, eventData); }
	}
}
