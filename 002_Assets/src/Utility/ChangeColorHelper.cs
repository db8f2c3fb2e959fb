/*
 * Reads and writes the color of a target's Light, a MeshRenderer material property or TextMeshPro
 * text, chosen by targetType, and tweens it with DOTween. Execute records the current color as
 * originalColor when fadeOutToOriginalColor is set, then fades to finalColor. ExecuteFadeOut fades
 * back to that recorded color, so it relies on Execute having run first; otherwise originalColor
 * keeps its inspector value, clear by default.
 */
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;

// Used to fade the color of a object with a MeshRenderer or Light to the specified color
public class ChangeColorHelper : MonoBehaviour {
    public GameObject target;
    public Color originalColor = Color.clear;
    public Color finalColor;
    public float duration = 0.5f;
    public ChangeColorHelperTargetType targetType;

    // For targets of type Material
    public string colorProperty = "_Color";
    public int materialIndex;
    public bool fadeOutToOriginalColor = true;

    public void SetTarget(GameObject t) {
        target = t;
    }

    public void SetColor(Color c) {
        finalColor = c;
    }

    public void SetObjectColor(GameObject t, Color c) {
        switch (targetType) {
            case ChangeColorHelperTargetType.Light:
                var light = t.GetComponent<Light>();
                light.color = c;
                break;
            case ChangeColorHelperTargetType.Material:
                var meshRenderer = t.GetComponent<MeshRenderer>();
                // materialIndex must be a valid index into the renderer's materials, or this
                // access throws.
                meshRenderer.materials[materialIndex].SetColor(colorProperty, c);
                break;
            case ChangeColorHelperTargetType.TextMeshPro:
                var textMesh = t.GetComponent<TextMeshPro>();
                textMesh.color = c;
                break;
        }
    }

    public Color GetObjectColor(GameObject t) {
        switch (targetType) {
            case ChangeColorHelperTargetType.Light:
                var light = t.GetComponent<Light>();
                return light.color;
            case ChangeColorHelperTargetType.Material:
                var meshRenderer = t.GetComponent<MeshRenderer>();
                return meshRenderer.materials[materialIndex].GetColor(colorProperty);
            case ChangeColorHelperTargetType.TextMeshPro:
                var textMesh = t.GetComponent<TextMeshPro>();
                return textMesh.color;
            // Any other target type reads as clear, and SetObjectColor does nothing for it.
            default:
                return Color.clear;
        }
    }

    public Color targetColor {
        get => GetObjectColor(target);
        set => SetObjectColor(target, value);
    }

    public void FadeToColor(Color c) {
        var saveTarget = target; // in case the target changes in the middle
        // DOTween interpolates from the getter's color to c over duration seconds, writing each
        // step through the setter.
        DOTween.To(() => GetObjectColor(saveTarget), (x) => SetObjectColor(saveTarget, x), c, duration);
    }

    public void Execute() {
        if (fadeOutToOriginalColor) {
            // Captured before the tween starts, so a later ExecuteFadeOut returns to the color the
            // object had at this moment.
            this.originalColor = targetColor;
        }
        FadeToColor(finalColor);
    }

    public void Execute(GameObject tgt) {
        target = tgt;
        Execute();
    }

    public void ExecuteFadeOut() {
        FadeToColor(originalColor);
    }

    /// <summary>
    /// Unlike Execute(tgt), no color is recorded here; the new target fades to whatever
    /// originalColor was last saved.
    /// </summary>
    public void ExecuteFadeOut(GameObject tgt) {
        target = tgt;
        FadeToColor(originalColor);
    }
}
