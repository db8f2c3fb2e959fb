/*
 * Shows an ad image on a UI Image by turning its texture into a sprite, then tweening the image
 * colour from clear to white to show it and back to clear to hide it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QualeniaImageAd : MonoBehaviour
{
    public Image adButton;
    public float adFadeTime = 0.5f;

    void Start () {
		// Starts fully transparent so the first ShowAd fades the image in.
		adButton.color = Color.clear;
	}
	

    Sprite CreateSprite(Texture2D tex)
    {
        var rect = new Rect();
        rect.x = 0;
        rect.y = 0;
        rect.width = tex.width;
        rect.height = tex.height;

        return Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
    }

    public void ShowAd(AdData ad)
    {
        adButton.sprite = CreateSprite(ad.image);
        DOTween.To(() => adButton.color, x => adButton.color = x, Color.white, adFadeTime).Play();
    }

    public void HideAd()
    {
        DOTween.To(() => adButton.color, x => adButton.color = x, Color.clear, adFadeTime);
    }
}
