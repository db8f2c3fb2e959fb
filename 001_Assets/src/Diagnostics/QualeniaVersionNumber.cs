/*
 * Builds the displayed version string. The base version comes from the cloudbuildversion text
 * resource, or from Application.version when that resource is missing. A short commit suffix from
 * a build manifest resource is appended, e.g. "1.2.3" becomes "1.2.3.a1b2". Resources are reloaded
 * on every property access, so Instance returns a new object each time.
 */
using System;
using UnityEngine;
using qualenia;

namespace qualenia.diag {
    public class QualeniaVersionNumber
    {
        private string mVerStr;

        public QualeniaVersionNumber(string s)
        {
            mVerStr = string.Format("{0}{1}", s, ScmCommitId);
        }

        public static string ScmCommitId
        {
            get
            {
                // Returns "." plus the first four characters of scmCommitId. A missing resource
                // gives an empty string. A parse failure, a missing field or an id shorter than
                // four characters throws inside the try, is logged, and also gives an empty
                // string.
                TextAsset manObj = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
                if (manObj == null) {
                    return string.Empty;
                }
                
                try {
                    Manifest man = JsonUtility.FromJson<Manifest>(manObj.text);
                    return "." + man.scmCommitId.Substring(0, 4);
                } catch (Exception ex) {
                    Debug.LogException (ex);
                    return string.Empty;
                }
            }
        }

        public static string CoreVersion
        {
            get
            {
                // Falls back to "0" when the coreversion resource is absent.
                return (Resources.Load("coreversion") as TextAsset) != null ? (Resources.Load("coreversion") as TextAsset).text : "0";
            }
        }

        public static QualeniaVersionNumber Instance
        {
            get
            {
                return (Resources.Load("cloudbuildversion") as TextAsset) != null
            ? new QualeniaVersionNumber((Resources.Load("cloudbuildversion") as TextAsset) != null ? (Resources.Load("cloudbuildversion") as TextAsset).text: Application.version)
                    : new QualeniaVersionNumber(Application.version);
            }
        }

        public override string ToString()
        {
            return mVerStr;
        }
    }

    [Serializable]
    public class Manifest {
        public string scmCommitId;
    }
}
