// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (no engine here): sends an event to every enabled handler on an object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T typed = data as T;
			if (typed == null)
				throw new System.ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
			return typed;
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } =
			(handler, eventData) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } =
			(handler, eventData) => handler.OnPointerExit(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
			(handler, eventData) => handler.OnPointerDown(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
			(handler, eventData) => handler.OnPointerUp(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
			(handler, eventData) => handler.OnPointerClick(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } =
			(handler, eventData) => handler.OnBeginDrag(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IDragHandler> dragHandler { get; } =
			(handler, eventData) => handler.OnDrag(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IEndDragHandler> endDragHandler { get; } =
			(handler, eventData) => handler.OnEndDrag(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IDropHandler> dropHandler { get; } =
			(handler, eventData) => handler.OnDrop(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<IScrollHandler> scrollHandler { get; } =
			(handler, eventData) => handler.OnScroll(ValidateEventData<PointerEventData>(eventData));

		public static EventFunction<ISelectHandler> selectHandler { get; } =
			(handler, eventData) => handler.OnSelect(eventData);

		public static EventFunction<IDeselectHandler> deselectHandler { get; } =
			(handler, eventData) => handler.OnDeselect(eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } =
			(handler, eventData) => handler.OnSubmit(eventData);

		// The components on target that take the event: those implementing T that are enabled on an active object.
		private static List<T> GetEventList<T>(GameObject target) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			if (target == null || !target.activeInHierarchy)
				return handlers;

			foreach (Component component in target.GetComponents<Component>())
			{
				if (!(component is T))
					continue;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				handlers.Add((T)(object)component);
			}
			return handlers;
		}

		// Calls functor on every handler of T on target; a handler that throws is logged (and kept in PlayerLoop.Exceptions)
		// and the rest still run.
		// True when at least one handler took the event.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = GetEventList<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (System.Exception e)
				{
					PlayerLoop.Report(e);
				}
			}
			return handlers.Count > 0;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetEventList<T>(go).Count > 0;
		}

		// The object itself or its nearest parent that has a handler of T, or null.
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
				return null;

			Transform t = root.transform;
			while (t != null)
			{
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
				t = t.parent;
			}
			return null;
		}

		// Sends the event to the first object from root upwards that handles it; returns that object or null.
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler != null)
				Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}
}
