/*
 * Static helpers for collecting components from a GameObject's direct children, and for stepping a
 * list of enumerator-based animations together.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using qualenia.cardsystem;

public class QualeniaAnimUtils {
    public static T[] GetChildren<T>(GameObject go) {
        var res = new List<T>();
        for (int i = 0; i < go.transform.childCount; i++) {
            var c = go.transform.GetChild(i).GetComponent<T>();
            if (c != null) {
                res.Add(c);
            }
        }
        return res.ToArray();
    }

    public static Dictionary<string, T> GetChildrenLookup<T>(GameObject go) {
        var res = new Dictionary<string, T>();
        for (int i = 0; i < go.transform.childCount; i++) {
            var child = go.transform.GetChild(i);
            var c = child.GetComponent<T>();
            // When several children share a name, the first one that has the component wins.
            if (c != null && !res.ContainsKey(child.gameObject.name)) {
                res.Add(child.gameObject.name, c);
            }
        }
        return res;
    }

    public static bool StepAnim(List<IEnumerator> anims) {
        // Advances each enumerator one step and drops those that have finished. It returns false
        // once all are done, and returns false straight away for an empty list.
        anims.RemoveAll(e => !e.MoveNext());
        return anims.Count > 0;
    }


}
