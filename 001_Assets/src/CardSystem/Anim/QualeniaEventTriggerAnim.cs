/*
 * Builds an animation that keeps running until TriggerEnded is called. CreateAnim resolves the
 * target object and string value once, when it runs, and captures them in a DelegateTriggerAnim
 * whose end check reads this instance's ended flag.
 */
using com.belvaro;
using UnityEngine;

public class QualeniaEventTriggerAnim : QualeniaEventAnim
{
    /// <summary>
    /// Set only by TriggerEnded and read through IsEnded by each anim this instance creates.
    /// </summary>
    bool ended = false;

    public QualeniaEventTriggerAnim()
    {
    }

    public void TriggerEnded()
    {
        ended = true;
    }

    bool IsEnded()
    {
        return ended;
    }

    public override IQualeniaAnim CreateAnim()
    {
        GameObject target = null;

        if (!string.IsNullOrEmpty(targetParameter))
        {
            target = GetObjectParameter(targetParameter);
        }

        // Fall back to the default target when no named parameter is given or the name resolves to
        // null.
        if (target == null)
        {
            target = GetTargetParameter();
        }

        string stringValue = GetStringValueParameter();

        return new DelegateTriggerAnim(() => 
        {
            if (stringValue != null)
            {
                performString(stringValue);
            }
            if (target != null)
            {
                QualeniaLogger.Log("Executing EventAnim " + gameObject.name + " against " + target.name);
                performTarget(target);
            }
            perform();
        }, base.name, IsEnded);
    }
}
