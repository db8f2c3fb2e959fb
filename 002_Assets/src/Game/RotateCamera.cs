/*
 * Start optionally gives a random initial orientation and picks a random rotation with angles
 * bounded by speed. Update applies that same rotation once per frame.
 */
using System;
using UnityEngine;
using qualenia;
using com.belvaro;
using DG.Tweening;
using DG.Tweening.Core;
using Random = UnityEngine.Random;

public class RotateCamera : MonoBehaviour
{
    private Quaternion rot;
    public float speed;

    public bool RandomInit;
    
	// Use this for initialization
	void Start ()
    {
        if (RandomInit) {
            transform.Rotate(UnityEngine.Random.insideUnitSphere * 360);
        }
        Vector3 v = UnityEngine.Random.insideUnitSphere * speed;
		rot = Quaternion.Euler(v);
	}

    private void Update()
    {
        transform.Rotate(rot.eulerAngles);
    }
}
