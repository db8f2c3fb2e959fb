/*
 * Draws one named frame from a texture atlas into the element's rect with IMGUI. StretchToFill,
 * ScaleToFit and ScaleAndCrop are supported, and nothing is drawn when the atlas, name or frame is
 * missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiAtlasImage : GuiElement {
	public TextureAtlas atlas;
	public string atlasImage;
	public ScaleMode scaleMode = ScaleMode.ScaleToFit;
	public bool alphaBlend = true;
	
	/// <summary>
	/// Letterboxes the frame. For r = 200x100 and coords 0.5x0.5: k1 = 400 gives height 200 &gt;
	/// 100, so k2 = 200 gives width 100, centered at x + 50.
	/// </summary>
	private void DrawFit(Rect r, TextureAtlasFrame frame) {
		float k1 = r.width / frame.coords.width;
		float height = frame.coords.height * k1;
		
		if (height <= r.height) {
			Rect newRect = new Rect(r.x, r.y + (r.height - height) / 2.0f, r.width, height);
			GUI.DrawTextureWithTexCoords(newRect, atlas.texture, frame.coords, alphaBlend);
		} else {
			float k2 = r.height / frame.coords.height;
			float width = frame.coords.width * k2;
			Rect newRect = new Rect(r.x + (r.width - width) / 2.0f, r.y, width, r.height);
			GUI.DrawTextureWithTexCoords(newRect, atlas.texture, frame.coords, alphaBlend);
		}
	}
	
	/// <summary>
	/// Crops the UV rect to the target's aspect, centered. For r = 200x100 and coords 0.5x0.5: k1 =
	/// 400 gives a UV height of 0.25, offset by 0.125.
	/// </summary>
	private void DrawCrop(Rect r, TextureAtlasFrame frame) {
		Rect texRect = frame.coords;
		float k1 = r.width / texRect.width;
		float height = r.height / k1;
		
		if (height <= texRect.height) {
			Rect uv = new Rect(texRect.x, texRect.y + (texRect.height - height) / 2.0f, texRect.width, height);
			GUI.DrawTextureWithTexCoords(r, atlas.texture, uv, alphaBlend);
		} else {
			float k2 = r.height / texRect.height;
			float width = r.width / k2;
			Rect uv = new Rect(texRect.x + (texRect.width - width) / 2.0f, texRect.y, width, texRect.height);
			GUI.DrawTextureWithTexCoords(r, atlas.texture, uv, alphaBlend);
		}
	}
	
	void OnGUI() {
		// BaseDraw runs before the early returns, so the base element is drawn even when no frame
		// is found.
		Rect r = BaseDraw();

		if (atlas == null || string.IsNullOrEmpty(atlasImage)) {
			return;
		}
		TextureAtlasFrame frame = atlas.GetFrame(atlasImage);
		if (frame == null) {
			return;
		}
		switch (scaleMode) {
		case ScaleMode.StretchToFill:
			GUI.DrawTextureWithTexCoords(r, atlas.texture, frame.coords, alphaBlend);
			break;
		case ScaleMode.ScaleToFit:
			DrawFit(r, frame);
			break;
		case ScaleMode.ScaleAndCrop:
			DrawCrop(r, frame);
			break;
		}
	}
}
