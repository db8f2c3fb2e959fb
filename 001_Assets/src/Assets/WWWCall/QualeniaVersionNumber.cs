/*
 * Holds the app's version string, suffixed with a short commit id taken from a build manifest
 * resource, and compares versions numerically. Instance builds a new object on every access,
 * reading a text resource or falling back to the application version. IsBefore orders two versions
 * by their dotted numeric prefixes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json.Linq;

public class QualeniaVersionNumber {
    string mVerStr;
    public QualeniaVersionNumber(string s) {
        mVerStr = IsCloudBuild ? string.Format("{0} {1}", s, ScmCommitId) : s;
    }
    public static bool IsCloudBuild {
        get { return true; }
    }
    public static string ScmCommitId {
        get {
            var json = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
            if (json == null) {
                Debug.LogWarning("UnityCloudBuildManifest.json not found");
                return string.Empty;
            }
            try {
                var obj = JObject.Parse(json.text);
                // Only the first four characters of the commit id are kept. A missing key, or an
                // id shorter than four characters, throws inside the try and yields an empty
                // string.
                return obj.Value<string>("scmCommitId").Substring(0, 4);
            } catch (Exception ex) {
                Debug.LogException(ex);
                return string.Empty;
            }
        }
    }
    public static QualeniaVersionNumber Instance {
        get {
            if (IsCloudBuild) {
            	var asset = Resources.Load("cloudbuildversion") as TextAsset;
                return new QualeniaVersionNumber(asset != null ? asset.text : Application.version);
            } else {
                return new QualeniaVersionNumber("##ver##");
            }
        }
    }

    public override string ToString() {
        return mVerStr;
    }
    
    public bool IsBefore(QualeniaVersionNumber b) {
        // A version string that starts with "#" counts as earlier than any other version.
        if (mVerStr.StartsWith("#"))
            return true;

        var a = this;
        // Only the text before the first space is compared, so the appended commit id is ignored.
        // For example, "1.2" against "1.10" compares 2 with 10 and returns true. "1.2" and "1.2.0"
        // count as equal because missing parts are treated as 0.
        var sa = a.mVerStr.Split(' ')[0].Split('.');
        var sb = b.mVerStr.Split(' ')[0].Split('.');
        int len = Math.Max(sa.Length, sb.Length);
        for (int i = 0; i < len; ++i) {
            int ai = (i < sa.Length) ? int.Parse(sa[i]) : 0;
            int bi = (i < sb.Length) ? int.Parse(sb[i]) : 0;
            if (ai < bi)
                return true;
            if (ai > bi)
                return false;
        }
        return false;
    }
}
