/*
 * Declares a serializable key/value telemetry property and an ITelemetry implementation whose
 * SetProp and Submit do nothing.
 */
using System;
using UnityEngine.Events;

namespace com.belvaro
{
    [Serializable]
    public class TelemetryProp
    {
        public string Key;
        public string Value;
    }

    public class NullTelemetry : ITelemetry
    {
        public void SetProp(string key, string v)
        {
            // do nothing
        }

        public void Submit(string eventname, params object[] parms)
        {
            // do nothing
        }
    }
}
