// Stands in for the Adjust SDK (com.adjust.sdk): tracked events are written to the console,
// where they show while the game's log is off, and there is no attribution.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal string eventToken;
        internal double? revenue;
        internal string currency;
        internal List<KeyValuePair<string, string>> callbackParameters = new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            callbackParameters.Add(new KeyValuePair<string, string>(key, value));
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public class AdjustAttribution
    {
        public string adgroup { get; private set; }
    }

    public class Adjust
    {
        /// <summary>
        /// Unlike the SDK, which logs a missing event and returns, a null adjustEvent throws here.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            StringBuilder sb = new StringBuilder("Adjust: trackEvent ").Append(adjustEvent.eventToken);
            if (adjustEvent.revenue.HasValue)
                sb.Append(" revenue ").Append(adjustEvent.revenue.Value.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(adjustEvent.currency);
            foreach (KeyValuePair<string, string> p in adjustEvent.callbackParameters)
                sb.Append(' ').Append(p.Key).Append('=').Append(p.Value);
            System.Console.WriteLine(sb.ToString());
        }

        public static AdjustAttribution getAttribution()
        {
            return null;
        }
    }
}
