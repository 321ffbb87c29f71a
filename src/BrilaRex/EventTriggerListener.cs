using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrilaRex
{
    /// <summary>
    /// Hands the pointer, select and drag events of its object to the listeners added for each
    /// event type, C# delegates or Lua functions.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IUpdateSelectedHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The scroll view this object sits in: drags are handed on to it, so the view still
        /// scrolls when a drag starts on this object.
        /// </summary>
        public ScrollRect scrollRect;

        private Dictionary<EventTriggerListenerType, List<Action<GameObject, object>>> m_listeners =
            new Dictionary<EventTriggerListenerType, List<Action<GameObject, object>>>();

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
            {
                listener = go.AddComponent<EventTriggerListener>();
            }
            return listener;
        }

        /// <summary>
        /// The function gets the Lua class table as self and the object. A function disposed
        /// while its listener stays (LuaBehaviour.ClearTouchEvent) is no longer called.
        /// </summary>
        public static void AddListenerLuaFunc(EventTriggerListenerType type, LuaTable luaTable, LuaFunction func, GameObject go)
        {
            Get(go).AddListener(type, (obj, data) =>
            {
                if (func.IsAlive)
                {
                    func.Call(luaTable, obj);
                }
            });
        }

        public static void AddListenerCSharp(EventTriggerListenerType type, Action<GameObject, object> callback, GameObject go)
        {
            Get(go).AddListener(type, callback);
        }

        public static void ClearAllListener(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener != null)
            {
                listener.m_listeners.Clear();
            }
        }

        private void AddListener(EventTriggerListenerType type, Action<GameObject, object> callback)
        {
            List<Action<GameObject, object>> list;
            if (!m_listeners.TryGetValue(type, out list))
            {
                list = new List<Action<GameObject, object>>();
                m_listeners.Add(type, list);
            }
            list.Add(callback);
        }

        private void Raise(EventTriggerListenerType type, BaseEventData eventData)
        {
            List<Action<GameObject, object>> list;
            if (!m_listeners.TryGetValue(type, out list))
            {
                return;
            }
            // A listener may add or clear listeners while they are called.
            foreach (Action<GameObject, object> callback in list.ToArray())
            {
                callback(gameObject, eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData) { Raise(EventTriggerListenerType.onClick, eventData); }

        public void OnPointerDown(PointerEventData eventData) { Raise(EventTriggerListenerType.onDown, eventData); }

        public void OnPointerUp(PointerEventData eventData) { Raise(EventTriggerListenerType.onUp, eventData); }

        public void OnPointerEnter(PointerEventData eventData) { Raise(EventTriggerListenerType.onEnter, eventData); }

        public void OnPointerExit(PointerEventData eventData) { Raise(EventTriggerListenerType.onExit, eventData); }

        public void OnSelect(BaseEventData eventData) { Raise(EventTriggerListenerType.onSelect, eventData); }

        public void OnUpdateSelected(BaseEventData eventData) { Raise(EventTriggerListenerType.onUpdateSelect, eventData); }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
            Raise(EventTriggerListenerType.onBeginDrag, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                scrollRect.OnDrag(eventData);
            }
            Raise(EventTriggerListenerType.onDrag, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                scrollRect.OnEndDrag(eventData);
            }
            Raise(EventTriggerListenerType.onEndDrag, eventData);
        }
    }
}
