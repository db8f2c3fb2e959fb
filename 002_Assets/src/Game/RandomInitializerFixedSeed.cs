/*
 * All instances share one seed, drawn in static fields the first time any of them starts, so later
 * instances in the same run rebuild the same random layout.
 */
using System;
using UnityEngine;

public class RandomInitializerFixedSeed : MonoBehaviour
{
    public RandomInitializerManager manager;
    private static int fixedSeed;
    private static bool fixedSeedGenerated = false;
    // Use this for initialization
    void Start () {

        if (!fixedSeedGenerated)
        {
            fixedSeed = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
            fixedSeedGenerated = true;
        }

        manager.Initialize(fixedSeed);


    }
}
