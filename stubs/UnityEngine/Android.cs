// Stand-in for the Android side the game calls through the Java bridge: the player's activity
// answers country and language from the machine's culture and records the first-start flag.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static readonly AndroidJavaObject s_Activity = new AndroidJavaObject();
        readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "GetCountry":
                    return (ReturnType)(object)(CultureInfo.CurrentCulture.IsNeutralCulture || CultureInfo.CurrentCulture.Name == string.Empty
                        ? string.Empty : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName);
                case "GetLanguage":
                    return (ReturnType)(object)CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            }
            throw new InvalidOperationException("No such method on the activity: " + methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName != "SetIsFirstTime") throw new InvalidOperationException("No such method on the activity: " + methodName);
            m_Fields["isFirstTime"] = args[0];
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            object value;
            return m_Fields.TryGetValue(fieldName, out value) ? (FieldType)value : default(FieldType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (fieldName == "currentActivity") return (FieldType)(object)s_Activity;
            throw new InvalidOperationException("No such static field: " + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored here, unlike Unity, which looks up that Java class and fails
        /// when it is missing.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }
}
