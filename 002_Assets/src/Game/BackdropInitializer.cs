/*
 * On Start, passes every RandomInitializer in the scene one shared generator built without an
 * explicit seed.
 */
using UnityEngine;
using com.belvaro;

public class BackdropInitializer : MonoBehaviour
{
    public BackdropInitializer()
    {

    }

    void Start()
    {
        QualeniaRandom rnd = new QualeniaRandom();
        RandomInitializer[] randos = FindObjectsOfType<RandomInitializer>();
        foreach (RandomInitializer ri in randos)
        {
            ri.InitTarget(rnd);
        }
    }
}
