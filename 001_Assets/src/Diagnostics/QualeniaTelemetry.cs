/*
 * Sends telemetry as HTTP form POSTs to endpoints under a base URI. Until Initialize sets that
 * URI, every call returns without sending. TrackEvent posts a name field, one field per property
 * and one "metric_"-prefixed field per metric to /TrackEvent. TrackError posts the exception text
 * and properties to /TrackError. Responses are never read, and exceptions raised while building or
 * sending are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace qualenia.diag {
    public static class QualeniaTelemetry {
        static string BaseUri = null;

        // Initialize Telemetry subsystem with 
        // the base uri of the telemetry server
        
        public static void Initialize(string uri) {
            BaseUri = uri;
        }

        // Track Event, with explicit props
        public static void TrackEvent(string name, IEnumerable<KeyValuePair<string,string>> props = null) {
            if (props == null) {
                props = new KeyValuePair<string,string>[0];
            }
            TrackEvent(name, props, new Dictionary<string, double> {
                { "count", 1 }
            });
        }

        public static void TrackEvent(string name, IEnumerable<KeyValuePair<string,string>> props, IEnumerable<KeyValuePair<string, double>> metrics) {
            if (BaseUri == null) {
                return;
            }

            try {

                WWWForm form = new WWWForm();
                form.AddField("name", name);

                foreach(KeyValuePair<string,string> prop in props) {
                    form.AddField(prop.Key, prop.Value);
                }

                foreach(KeyValuePair<string,double> metric in metrics) {
                    form.AddField("metric_" + metric.Key, metric.Value.ToString());
                }

                // The request is started but not awaited, so the caller continues at once and the
                // request's own outcome is not seen here.
                UnityWebRequest req = UnityWebRequest.Post(BaseUri + "/TrackEvent",form);

                req.SendWebRequest();
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }

        public static void TrackError(Exception ex, IEnumerable<KeyValuePair<string,string>> props = null) {
            if (BaseUri == null) {
                return;
            }

            if (props == null) {
                props = new Dictionary<string, string>();
            }

            try {
                WWWForm form = new WWWForm();
                // ex.ToString() carries the exception type, message and stack trace.
                form.AddField("message",ex.ToString());
                foreach(KeyValuePair<string,string> prop in props) {
                    form.AddField(prop.Key, prop.Value);
                }
                UnityWebRequest req = UnityWebRequest.Post(BaseUri + "/TrackError",form);
                req.SendWebRequest();
            } catch (Exception rex) {
                Debug.LogException(rex);
            }
        }
    }
}
