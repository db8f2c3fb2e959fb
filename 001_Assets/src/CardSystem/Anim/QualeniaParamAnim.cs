using System.Collections.Generic;
using UnityEngine;

// An animation made in the scene, with the parameters its caller sets. A part of a sequence that
// has no parameter of its own takes the sequence's.
public abstract class QualeniaParamAnim : MonoBehaviour
{
    public string targetParameter;

    string mStringValue;
    GameObject mTarget;
    readonly Dictionary<string, GameObject> mObjects = new Dictionary<string, GameObject>();

    QualeniaParamAnim Parent
    {
        get { return transform.parent == null ? null : transform.parent.GetComponentInParent<QualeniaParamAnim>(); }
    }

    public void SetStringValueParameter(string value)
    {
        mStringValue = value;
    }

    public void SetTargetParameter(GameObject target)
    {
        mTarget = target;
    }

    public void SetObjectParameter(string name, GameObject value)
    {
        mObjects[name] = value;
    }

    public string GetStringValueParameter()
    {
        return mStringValue ?? (Parent == null ? null : Parent.GetStringValueParameter());
    }

    public GameObject GetTargetParameter()
    {
        return mTarget ?? (Parent == null ? null : Parent.GetTargetParameter());
    }

    public GameObject GetObjectParameter(string name)
    {
        GameObject o;
        if (mObjects.TryGetValue(name, out o))
            return o;
        return Parent == null ? GameObject.Find(name) : Parent.GetObjectParameter(name);
    }

    public abstract IQualeniaAnim CreateAnim();
}
