/*
 * Shows one card enlarged during the mission briefing. ViewCard loads the card's high-resolution
 * texture and turns on the image and a cancel plane. DismissZoom and Start hide both, so the zoom
 * starts hidden.
 */
using UnityEngine;
using UnityExtensions;

public class MissionIntroZoomCardScript : MonoBehaviour
{
	public GuiImage cardImage;
	public GuiButton cancelPlane;
	public void ViewCard(GameCardDef def)
	{
		// Landscape cards are rotated 90 degrees and take the wider aspect ratio.
		cardImage.rotation = def.IsLandscape ? 90f : 0f;
		cardImage.aspectWidthRatio = (def.IsLandscape ? 1.408f : 0.71f);
		cardImage.texture = BundleManager.Instance.LoadAsset<Texture2D>("hires", def.name).ToGuiTexture();
		cardImage.enabled = true;
		cancelPlane.enabled = true;
	}

	public void DismissZoom()
	{
		cardImage.enabled = false;
		cancelPlane.enabled = false;
	}

	private void Start()
	{
		cardImage.enabled = false;
		cancelPlane.enabled = false;
	}

	private void Update()
	{
	}
}
