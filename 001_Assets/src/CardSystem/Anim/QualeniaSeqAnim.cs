using System.Linq;
using qualenia.cardsystem;

// The animations on its child objects, one after the other.
public class QualeniaSeqAnim : QualeniaParamAnim
{
    public override IQualeniaAnim CreateAnim()
    {
        var parts = transform.Cast<UnityEngine.Transform>()
            .Select(t => t.GetComponent<QualeniaParamAnim>())
            .Where(a => a != null && a.gameObject.activeSelf)
            .Select(a => a.CreateAnim());
        return parts.Sequential();
    }
}
