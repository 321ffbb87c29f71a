using System;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

namespace BrilaRex
{
    public class EventTriggerListener : MonoBehaviour
    {
        public ScrollRect scrollRect;

        public static EventTriggerListener Get(GameObject go)
        {
            return null;
        }

        public static void AddListenerLuaFunc(EventTriggerListenerType type, LuaTable luaTable, LuaFunction func, GameObject go)
        {
        }

        public static void AddListenerCSharp(EventTriggerListenerType type, Action<GameObject, object> callback, GameObject go)
        {
        }

        public static void ClearAllListener(GameObject go)
        {
        }
    }
}
