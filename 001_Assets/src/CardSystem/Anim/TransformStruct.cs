/*
 * Snapshots a Transform, blends two snapshots and writes one back. Unity's Lerp clamps t to 0..1,
 * so t = 0.5 gives the midpoint position and scale and a halfway rotation.
 */
using UnityEngine;

// Where an object stands: world position and rotation, local scale.
public struct TransformStruct
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 localScale;

    /// <summary>
    /// Position and rotation are in world space but scale is local, so under a differently scaled
    /// parent SetTransform gives another world size.
    /// </summary>
    public TransformStruct(Transform t)
    {
        position = t.position;
        rotation = t.rotation;
        localScale = t.localScale;
    }

    public static TransformStruct Lerp(TransformStruct a, TransformStruct b, float t)
    {
        return new TransformStruct
        {
            position = Vector3.Lerp(a.position, b.position, t),
            rotation = Quaternion.Lerp(a.rotation, b.rotation, t),
            localScale = Vector3.Lerp(a.localScale, b.localScale, t)
        };
    }

    public void SetTransform(Transform t)
    {
        t.position = position;
        t.rotation = rotation;
        t.localScale = localScale;
    }
}
