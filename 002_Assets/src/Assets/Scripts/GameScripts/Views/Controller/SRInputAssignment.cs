/* SRInputAssignment.cs
 * Sets up CardScript - which includes the glow effect and color.
 */

using UnityEngine;

public class SRInputAssignment : QualeniaInputAssignment
{
    // Variables
    public GameObject glowEffect;
    public Color cardColor = Color.white;

    public override void Assign()
    {
        base.Assign();
        CardScript cs = target.GetComponent<CardScript>();
        // Objects without a CardScript only get the base assignment.
        if (cs != null)
        {
            cs.GlowHolder.SetPrefab(glowEffect);
            cs.SetMaterialColor(cardColor);
        }
    }
}
