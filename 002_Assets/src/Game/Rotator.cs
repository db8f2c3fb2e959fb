/*
 * Spins the transform by rotateSpeed degrees per second on each axis.
 */
using UnityEngine;
using com.belvaro;
using DG.Tweening;

public class Rotator : MonoBehaviour
{

    public Vector3 rotateSpeed;


    void Update()
    {
        transform.Rotate(rotateSpeed * Time.deltaTime);
    }

}
