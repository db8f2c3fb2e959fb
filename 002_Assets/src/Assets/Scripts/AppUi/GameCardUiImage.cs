/*
 * Shows a card preview by copying the card renderer's material onto a mesh and laying it out with
 * a transform preset. Landscape cards use landscapeSettings. Portrait cards use potraitSettings,
 * or potraitSettings2 when a nonzero index is given. Hide only disables the renderer, and it runs
 * automatically when the component is disabled.
 */
using UnityEngine;

[System.Serializable]
public class GameCardUiImageSetting
{
    public Vector3 position;
    public Vector3 rotation = Vector3.zero;
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// When false, the position is left as it is and only rotation and scale change.
    /// </summary>
    public bool applyPosition;
}

public class GameCardUiImage : MonoBehaviour
{
    public MeshRenderer image;

    public GameCardUiImageSetting potraitSettings;
    public GameCardUiImageSetting landscapeSettings;
    public GameCardUiImageSetting potraitSettings2;
    
    public void Show(GameObject target)
    {
        var cs = CardScript.GetScript (target);
        var card = cs.card;

        // image is optional; the layout is applied even without it.
        if (image != null)
        {
            image.enabled = true;
            image.material = cs.cardRenderer.material;
        }

        ApplySettings (card.def.IsLandscape ? landscapeSettings : potraitSettings);
    }

    public void Show(GameObject target, int idx)
    {
        var cs = CardScript.GetScript (target);
        var card = cs.card;

        if (image != null)
        {
            image.enabled = true;
            image.material = cs.cardRenderer.material;
        }

        // Any idx other than 0 picks potraitSettings2, for example 1 from CardMenuInputAcquire.
        ApplySettings (card.def.IsLandscape ? landscapeSettings : 
            ((idx == 0) ? potraitSettings : potraitSettings2));
    }

    private void ApplySettings(GameCardUiImageSetting settings)
    {
        // Rotation is stored as Euler angles in degrees.
        transform.localRotation = Quaternion.Euler (settings.rotation);
        transform.localScale = settings.scale;

        if (settings.applyPosition)
        {
            transform.localPosition = settings.position;
        }
    }

    public void PotraitMode()
    {
        ApplySettings (potraitSettings);
    }

    public void PotraitMode2()
    {
        ApplySettings (potraitSettings2);
    }
    
    public void LandscapeMode()
    {
        ApplySettings (landscapeSettings);
    }

    public void Hide()
    {
        if (image != null)
        {
            image.enabled = false;
        }
    }

    /// <summary>
    /// Disabling the object also hides the preview, so it never reappears with the renderer still
    /// enabled.
    /// </summary>
    void OnDisable()
    {
        Hide();
    }
}
