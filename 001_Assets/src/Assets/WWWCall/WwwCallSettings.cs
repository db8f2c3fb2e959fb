/*
 * Asset holding the server addresses that WwwCall uses, plus a per-request hook for headers.
 * GetServerUrl returns the production URL in the editor when forced, the dev URL for development
 * builds when one is set, and the production URL otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute]
public class WwwCallSettings : ScriptableObject {
    public string ServerUrl;
    public string DevServerUrl;
    public bool forceProductionInEditor;

    public virtual string GetServerUrl() {
        if (Application.isEditor && forceProductionInEditor) {
            return ServerUrl;
        }
        if (PlatformSpecificObject.IsDevBuild && !string.IsNullOrEmpty(DevServerUrl)) {
            return DevServerUrl;
        }
        return ServerUrl;
    }

    /// <summary>
    /// Does nothing here. Subclasses can override it to add headers, and call is null when it is
    /// reached through Post.
    /// </summary>
    public virtual void PreCall(WwwCall call, Dictionary<string, string> headers, string url) {
    }

    public WWW Post(string url, params KeyValuePair<string, string>[] formPost) {
        // A one-byte placeholder body is sent when no form fields are given.
        var postBytes = new byte[] { (byte)'A' };
        if (formPost.Length > 0) {
            var postForm = new WWWForm();
            foreach (var vv in formPost) {
                postForm.AddField(vv.Key, vv.Value);
            }
            postBytes = postForm.data;
        }
        var headers = new Dictionary<string, string>();
        PreCall(null, headers, url);

        return new WWW(url, postBytes, headers);

    }
}
