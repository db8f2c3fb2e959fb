/*
 * Reads frame rectangles for a sprite atlas from its JSON data at Start. It keeps each frame's
 * pixel rectangle and its normalized texture coordinates so GetFrame can look them up by name.
 * Before Start runs, GetFrame returns null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TextureAtlasFrame {
	
	public string name;
	public Rect frame;
	public Rect coords;
}

[ExecuteInEditMode]
public class TextureAtlas : MonoBehaviour {
	public Texture texture;
	public TextAsset jsonData;

	int mWidth = 0;
	int mHeight = 0;
	TextureAtlasFrame[] mFrames;
	
	static Rect ParseRect(IDictionary inp) {
		return new Rect(
			System.Convert.ToSingle(inp["x"]),
			System.Convert.ToSingle(inp["y"]),
			System.Convert.ToSingle(inp["w"]),
			System.Convert.ToSingle(inp["h"]));
	}

	public TextureAtlasFrame GetFrame(string s) {
		if (mFrames == null) {
			return null;
		}

		foreach (TextureAtlasFrame f in mFrames) {
			if (f.name == s) {
				return f;
			}
		}

		return null;
	}

	// Use this for initialization
	public void Start () {

		var j = TPMiniJSON.Json.Deserialize(jsonData.text) as IDictionary;
		var frames = j["frames"] as IDictionary;

		var list = new List<TextureAtlasFrame>();
		foreach (string name in frames.Keys) {
			var f = new TextureAtlasFrame();
			// Drops the last four characters of each key, so "hero.png" becomes "hero".
			f.name = name.Remove(name.Length-4);

			var frame = frames[name] as IDictionary;
			f.frame = ParseRect(frame["frame"] as IDictionary);
			// Pixel rects count y from the top while texture coordinates count from the bottom, so
			// v is flipped. For example, y 0 and height 128 on a 512-high texture give v = 1 -
			// 128/512 = 0.75.
			f.coords = new Rect(
				f.frame.x / texture.width,
				1.0f - (f.frame.y + f.frame.height) / texture.height,
				f.frame.width / texture.width,
				f.frame.height / texture.height
				);

			list.Add(f);
		}
		
		mFrames = list.ToArray();
	}
}
