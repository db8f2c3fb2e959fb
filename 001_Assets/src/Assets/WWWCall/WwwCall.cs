/*
 * Builds HTTP requests against the configured server and runs them, either as a retrying coroutine
 * or as UniRx observables. WwwGenerator holds a URL, headers and body, and makes a new WWW each
 * time it is asked, which is what lets RunWww retry the same request. WwwRun collects the attempt
 * count and outcome that RunWww writes and that callers read afterwards. The Generate methods and
 * SetupCallUrl compose the URL from the settings server address plus the endpoint, an optional
 * timestamp and query parameters. They then give the settings object a last chance, through
 * PreCall, to add headers before the request goes out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;

public class WwwGenerator {
    public string url;
    public Dictionary<string, string> headers = null;
    public byte[] data = null;

    /// <summary>
    /// This is called once per attempt, because a Unity WWW starts its request when it is
    /// constructed and cannot be reused.
    /// </summary>
    public WWW CreateWWW() {
        return new WWW(url, data, headers);
    }
}

public class WwwRun {
    public int TryCount = 0;
    public WwwGenerator Generator;
    public string Error = null;
    public bool IsDone = false;
    public bool IsCanceled;
    public string Text;

    public int ResponseCode;
    public WwwRun(WwwGenerator gen) {
        Generator = gen;
    }

    public string TextOrError {
        get {
            // The body text wins whenever there is no error, or when a body exists and the status
            // is not 403. Error is returned only for an empty body or a 403.
            if (string.IsNullOrEmpty(Error) || (!string.IsNullOrEmpty(Text) && ResponseCode != 403)) {
                return StripError(Text);
            } else {
                return Error;
            }
        }
    }

    public static string StripError(string msg) {
        if (string.IsNullOrEmpty(msg))
            return string.Empty;
        // Every "EX" becomes a space before trimming, so "EXfailedEX" comes back as "failed".
        return msg.Replace("EX", " ").Trim();
    }

    /// <summary>
    /// True only for a finished run whose parsed status is exactly 200, so other 2xx codes count as
    /// not good.
    /// </summary>
    public bool IsGood { get { return ResponseCode == 200 && IsDone; } }

}

public class WwwCall : MonoBehaviour {
    protected QualeniaLog log = QualeniaLogger.GetLog("WwwCall");
    public WwwCallSettings settings;
    public string endpoint;
    public int maxRetries = 1;
    public float timeout;
    public bool noLog = false;
    public bool addTimestamp = true;

    public string BuildUrl() {
        // Unlike Generate, this moves the headers produced by PreCall into the query string with
        // escaped values, and it adds no timestamp.
        var url = settings.GetServerUrl() + endpoint;
        var headers = new Dictionary<string, string>();
        settings.PreCall(this, headers, url);
        foreach (var head in headers) {
            url = AddParamToUrl(url, head.Key + "=" + WWW.EscapeURL(head.Value));
        }
        return url;
    }

    public WwwGenerator Generate(byte[] post = null, Dictionary<string,string> addheaders = null) {
        var headers = new Dictionary<string, string>();
        // Caller headers are copied into a new dictionary, so PreCall below never alters the
        // caller's dictionary.
        if (addheaders != null) {
            foreach (var a in addheaders) {
                headers.Add(a.Key, a.Value);
            }
        }
        var url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
            url = AddTimeStampToUrl(url);

        // PreCall sees the final URL, but it receives the string by value, so it can only change
        // headers.
        settings.PreCall(this, headers, url);
        if (!noLog && Debug.isDebugBuild) {
            // The POST body is decoded as UTF-8 only so that it can be written to the debug log.
            string postText = post == null ? string.Empty : System.Text.Encoding.UTF8.GetString(post);
            log.Log("[ServerCall] " + url + " " + postText);
            if (headers != null)
                log.Log("[ServerCall] headers: " + string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()));
        }
        return new WwwGenerator() {
            url = url,
            headers = headers,
            data = post
        };
    }

    public WwwGenerator Generate(Dictionary<string, string> getparams, Dictionary<string, string> addheaders = null) {
        var headers = new Dictionary<string, string>();
        if (addheaders != null) {
            foreach (var a in addheaders) {
                headers.Add(a.Key, a.Value);
            }
        }
        var url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
            url = AddTimeStampToUrl(url);


        if (getparams != null && getparams.Count > 0) {
            foreach (var param in getparams) {
                // Parameter values are escaped, but keys are appended exactly as given.
                url = AddParamToUrl(url, param.Key + "=" + WWW.EscapeURL(param.Value));
            }
        }

        settings.PreCall(this, headers, url);
        if (!noLog && Debug.isDebugBuild) {
            log.Log("[ServerCall] " + url);
            if (headers != null)
                log.Log("[ServerCall] headers: " + string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()));
        }
        return new WwwGenerator() {
            url = url,
            headers = headers,
            data = null
        };

    }
    public WwwGenerator GenerateJson(Dictionary<string, object> jsoncall, Dictionary<string, string> addheaders = null) {
        return GenerateJson(JsonConvert.SerializeObject(jsoncall), addheaders);
    }

    public WwwGenerator GenerateJson(string jsoncall, Dictionary<string, string> addheaders = null) {
        var headers = new Dictionary<string, string>();
        if (addheaders != null) {
            // The caller's dictionary itself is used, so the two JSON headers below are written
            // into it and replace any Accept or Content-Type it already held.
            headers = addheaders;
        }
        headers["Accept"] = "application/json";
        headers["Content-Type"] = "application/json";
        var post = System.Text.Encoding.UTF8.GetBytes(jsoncall);
        // Passing a byte[] argument selects the POST overload of Generate.
        return Generate(post, headers);
    }


    public IEnumerator RunWww(WwwRun run) {
        while (true) {
            var www = run.Generator.CreateWWW();
            // TryCount rises before the wait, so it already counts the current attempt when the
            // retry rule is checked.
            run.TryCount++;
            if (timeout > 0) {
                float endTime = Time.realtimeSinceStartup + timeout;
                // Polls every 0.1 s until the request finishes or the real-time deadline passes.
                while (!www.isDone && Time.realtimeSinceStartup < endTime) {
                    yield return new WaitForSeconds(0.1F);
                }
            } else {
                // With no timeout, the coroutine waits on the WWW itself, so the not-done branch
                // below can only follow a timed wait.
                yield return www;
            }
            // A maxRetries of 0 retries forever; otherwise it is the total number of attempts.
            // With 3, the first two timeouts retry after 1 s and then 4 s (TryCount squared), and
            // the third gives up with status 408.
            if (!www.isDone) {
                // request timeout
                if (maxRetries == 0 || run.TryCount < maxRetries) {
                    QualeniaLogger.LogWarning(string.Format("WwwCall Timeout {0} {1}", www.url, run.TryCount));
                    www.Dispose();
                    yield return new WaitForSeconds(run.TryCount * run.TryCount);
                    continue;
                }
                www.Dispose();
                run.Error = "Timeout";
                run.ResponseCode = 408;
                run.IsDone = true;
                run.Text = string.Empty;
                yield break;
            }

            run.IsDone = true;
            // The value -1 survives only when there is no STATUS header. A failed int.TryParse
            // writes 0 to its out argument, so an unreadable STATUS leaves 0.
            run.ResponseCode = -1;
            if (www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS")) {
                log.Log(www.responseHeaders["STATUS"]);
                // STATUS holds either a bare code or a status line such as "HTTP/1.1 403
                // Forbidden", in which case the second token is parsed.
                if (!int.TryParse(www.responseHeaders["STATUS"], out run.ResponseCode)) {
                    // android: 
                    // HTTP/1.1 403 Forbidden
                    var res = www.responseHeaders["STATUS"].Split(' ');
                    if (res.Length > 1) {
                        if (!int.TryParse(res[1], out run.ResponseCode)) {
                            QualeniaLogger.LogWarning("Cannot get response code from [" + www.responseHeaders["STATUS"] + "]");
                        }
                    } else {
                        QualeniaLogger.LogWarning("Cannot get response code from [" + www.responseHeaders["STATUS"] + "]");
                    }
                }
            } else
                QualeniaLogger.LogError("Response headers has no STATUS.");
            run.Text = www.isDone ? www.text : string.Empty;
            // Only timeouts are retried. Any non-200 status ends the run at once with an error.
            if (run.ResponseCode != 200) {
                run.Error = www.error;
                if (string.IsNullOrEmpty(run.Error)) {
                    // When WWW supplies no error text, one is built from the code and body, giving
                    // something like " (404) body text".
                    run.Error = string.Format("{0} ({1}) {2}", www.error, run.ResponseCode, run.Text);
                }
                QualeniaLogger.LogWarning("WWWRun error: " + WwwRun.StripError(run.Error));
            }
            www.Dispose();
            yield break;
        }
    }

    public static string AddTimeStampToUrl(string url) {
        // Picks the query separator according to whether the URL already contains '?', then
        // appends the local time to the second as 14 digits, so calls made seconds apart get
        // distinct URLs.
        if (url.IndexOf('?') > 0) {
            url += "&";
        } else {
            url += "?";
        }
        url = url + "ts=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
        return url;
    }
    public string AddParamToUrl(string url, string param) {
        if (url.IndexOf('?') > 0) {
            url += "&";
        } else {
            url += "?";
        }
        url = url + param;
        return url;

    }





    /// <summary>
    /// Shared by PostJson and GetRequest. It fills the passed headers dictionary in place, adding
    /// caller headers first and running PreCall last, and returns the final URL. The message
    /// argument is used only in the log line.
    /// </summary>
    private string SetupCallUrl(Dictionary<string, string> headers, string message, Dictionary<string, string> addheaders = null, Dictionary<string, string> getparams = null) {
        if (addheaders != null) {
            foreach (var kvp in addheaders) {
                headers.Add(kvp.Key, kvp.Value);
            }
        }

        var url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
            url = AddTimeStampToUrl(url);

        if (getparams != null && getparams.Count > 0) {
            foreach (var param in getparams) {
                url = AddParamToUrl(url, param.Key + "=" + WWW.EscapeURL(param.Value));
            }
        }

        settings.PreCall(this, headers, url);
        if (!noLog && Debug.isDebugBuild) {
            log.Log("ServerCall {0} {1} {2}", url, string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()), message);
        }
        return url;
    }

    public IObservable<string> PostJson(System.Object jsonobj, Dictionary<string, string> addheaders = null) {
        var originalheaders = new Dictionary<string, string>();
        // Any object is serialized with JsonConvert and sent as UTF-8. No JSON content headers are
        // added here unless addheaders or PreCall supply them.
        var postjson = JsonConvert.SerializeObject(jsonobj);
        var url = SetupCallUrl(originalheaders, postjson, addheaders);
        var result = ObservableWWW.Post(url, System.Text.Encoding.UTF8.GetBytes(postjson), originalheaders);
        if (timeout > 0) {
            // With a positive timeout, the observable fails with a TimeoutException if no result
            // arrives in time. There is no retry on this path.
            result = result.Timeout(TimeSpan.FromSeconds(timeout));
        }
        return result;

    }

    public IObservable<string> GetRequest(Dictionary<string, string> getparams, Dictionary<string, string> addheaders = null) {
        var originalheaders = new Dictionary<string, string>();
        // "GET" only labels the debug log entry.
        var url = SetupCallUrl(originalheaders, "GET", addheaders, getparams);
        var result = ObservableWWW.Get(url, originalheaders);
        if (timeout > 0) {
            result = result.Timeout(TimeSpan.FromSeconds(timeout));
        }
        return result;
    }

}
