/*
 * Feeds one seeded generator to every RandomInitializer in the scene, sorted by name, so a seed
 * gives the same draws whatever order the scene search returns.
 */
using System;
using UnityEngine;
using System.Linq;
using com.belvaro;
using Random = UnityEngine.Random;

public class RandomInitializerManager : MonoBehaviour
{
    public void RandomInitialize() {
        int seed = Random.Range(Int32.MinValue, Int32.MaxValue);
        Initialize(seed);
    }

    public void Initialize(int seed)
    {
        QualeniaRandom rnd = new QualeniaRandom(seed);
        var randos = FindObjectsOfType<RandomInitializer>()
            .ToList()
            .OrderBy(c => c.name);
        foreach (RandomInitializer ri in randos) {
            ri.InitTarget(rnd);
        }
    }
}
