/*
 * A scene animation step that fires up to three UnityEvents when the queue starts it: the string
 * event if a string parameter resolves, then the target event if a target resolves, then the plain
 * event every time.
 */
using System;
using UnityEngine.Events;

// A step that fires its events: with nothing, with the string parameter, with the target.
public class QualeniaEventAnim : QualeniaParamAnim
{
    [Serializable]
    public class StringEvent : UnityEvent<string>
    {
    }

    public UnityEvent onPerform;
    public StringEvent onPerformString;
    public TargetEvent onPerformTarget;

    public void perform()
    {
        onPerform.Invoke();
    }

    public void performString(string value)
    {
        onPerformString.Invoke(value);
    }

    public void performTarget(UnityEngine.GameObject target)
    {
        onPerformTarget.Invoke(target);
    }

    public override IQualeniaAnim CreateAnim()
    {
        // Parameters are read now, when the animation is made, not when it runs. Setting them
        // afterwards leaves this instance unchanged.
        var stringValue = GetStringValueParameter();
        // A named targetParameter is looked up by that name through this object and its parents,
        // then the scene. With no name, the inherited target is used.
        var target = string.IsNullOrEmpty(targetParameter) ? GetTargetParameter() : GetObjectParameter(targetParameter);
        return new DelegateAnim(() =>
        {
            if (stringValue != null)
                performString(stringValue);
            if (target != null)
                performTarget(target);
            perform();
        }, name);
    }
}
