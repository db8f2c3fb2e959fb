/*
 * Randomizes public fields of a target component by reflection. Each descriptor names a field and
 * gives a range. RandomInitializer applies an optional rotation, then all colours, ints and
 * floats, then fires PostInit. Because every value draws from one generator in that fixed order,
 * the result depends on the seed and on the order of draws.
 */
using System;
using UnityEngine;
using com.belvaro;
using UnityEngine.Events;
using Random=UnityEngine.Random;

[Serializable]
public class RandomRange {
    public float Min;
    public float Max = 1;

    public RandomRange() {

    }

    /// <summary>
    /// Maps a draw r to Min + r*(Max-Min); with Min 2, Max 6 and r 0.25 it gives 3.
    /// </summary>
    public float Random(QualeniaRandom random) {
        return random.Rangef() * (Max - Min) + Min;
    }
}

[Serializable]
public class RandomColorProperty {
    public string Property;

    public RandomRange Hue;
    public RandomRange Saturation;
    public RandomRange Brightness;
    public RandomRange Alpha;
    
    public RandomColorProperty() {

    }

    public void Awake(MonoBehaviour target, QualeniaRandom random) {
        // Draws hue, saturation, brightness and alpha in that order and writes the converted Color
        // into the named field.
        HSBColor color = new HSBColor(Hue.Random(random), Saturation.Random(random), Brightness.Random(random), Alpha.Random(random));
        target.GetType().GetField(Property).SetValue(target, color.ToColor());
    }
}

[Serializable]
public class RandomIntProperty {
    public string Property;

    public int minInt = Int32.MinValue;
    public int maxInt = Int32.MaxValue;

    public RandomIntProperty() {

    }

    public void Awake(MonoBehaviour target, QualeniaRandom random) {
        // The range is computed in floats and the result truncated toward zero; min 0, max 10 and
        // a draw of 0.57 give 5.
        int rndVal = (int)((float)minInt + random.Rangef() * ((float)maxInt - (float)minInt));
        
        var fieldInfo = target.GetType().GetField(Property);
        // A missing field is logged with the target's name, and nothing is set.
        if (fieldInfo == null) {
            Debug.LogError($"Error getting field {Property} on {target.name}");
            return;
        }
        fieldInfo.SetValue(target, rndVal);

    }
}

[Serializable]
public class RandomFloatProperty {
    public string Property;

    public float minFloat;
    public float maxFloat;

    public RandomFloatProperty() {

    }

    public void Awake(MonoBehaviour target, QualeniaRandom random) {
        float val = random.Rangef() * (maxFloat - minFloat) + minFloat;
        target.GetType().GetField(Property).SetValue(target, val);
    }
}

public class RandomInitializer : MonoBehaviour
{
    public MonoBehaviour target;

    public bool randomRotation;
    public RandomColorProperty[] colors;
    public RandomIntProperty[] ints;
    public RandomFloatProperty[] floats;

    public UnityEvent PostInit;


    // Use this for initialization
    public void InitTarget()
    {
        // Seeds a fresh generator from Unity's global random, so separate calls give different
        // results.
        InitTarget(new QualeniaRandom(Random.Range(Int32.MinValue, Int32.MaxValue)));
    }

    public void InitTarget(QualeniaRandom random)
    {
        if (target == null)
        {
            Debug.LogWarning("Null target on " + name);
            return;
        }

        if (randomRotation) {
            // Each axis draw is scaled by 360 and added to the current rotation.
            var rotation = new Vector3(random.Rangef(), random.Rangef(), random.Rangef()) * 360;
            target.transform.Rotate(rotation);
        }

        foreach (RandomColorProperty color in colors) {
            color.Awake(target, random);
        }

        foreach (RandomIntProperty intProp in ints) {
            intProp.Awake(target, random);
        }

        foreach (RandomFloatProperty floatProp in floats) {
            floatProp.Awake(target, random);
        }

        PostInit.Invoke();
    }
}
