/*
 * Reads the XML resource named by the static InitLevel and fills the story, synopsis and header
 * labels from its level/cutscene node. Story and synopsis share a space: toggling cross-fades them
 * over one second. Begin starts a transition to the "gameboard" screen, and Back fades to the main
 * menu.
 */
using System;
using System.Xml;
using UnityEngine;
using Holoville.HOTween;
using com.belvaro;

public class CutsceneScript : MonoBehaviour {

	public GuiLabel storyLabel;
	public GuiLabel synopsisLabel;
	public GuiLabel headerLabel;
	public GuiBackgroundImage bkgImage;
	public static string InitLevel;

	public bool StoryVisible;

	public GameObject transitionPrefab;

	/// <summary>
	/// Joins the inner text of every matching node with blank lines, so "a", "b" becomes "a\n\nb".
	/// No matches give an empty string.
	/// </summary>
	string TextNodes(XmlNode node, string select) {
		string ret= string.Empty;
		foreach (XmlNode child in node.SelectNodes(select)) {
			ret += (ret.Length == 0 ? string.Empty : "\n\n") + child.InnerText;
		}
		return ret;
	}

	public void Start() {
		if (InitLevel != null) {
			TextAsset textAsset = (TextAsset)Resources.Load(InitLevel);
			XmlDocument doc = new XmlDocument();
			// With no resolver, the parser fetches no external entities or DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(textAsset.text);
			doc.Normalize();
			XmlNode cutscene = doc.SelectSingleNode("level/cutscene");
			if (cutscene != null)
			{
				storyLabel.text = TextNodes(cutscene, "story/p");
				synopsisLabel.text = TextNodes(cutscene, "synopsis/li");
				headerLabel.text = cutscene.Attributes["header"].Value;
			}
			else
			{
				QualeniaLogger.Log("Unable to load cutscene " + InitLevel + ".");
			}
		}

	}

	public void OnReadStoryClick() {
		StoryVisible = !StoryVisible;
		HOTween.To(storyLabel, 1, "GuiColor", StoryVisible ? Color.white : Color.clear);
		HOTween.To(synopsisLabel, 1, "GuiColor", StoryVisible ? Color.clear : Color.white);
	}

	public void OnBeginClick() {
		GameObject t = Instantiate(transitionPrefab);
		SMTransition trans = t.GetComponent<SMTransition>();
		trans.screenId = "gameboard";
	}

	public void OnBackClick()
	{
		AppUtils.LoadLevelFade("MainMenu");
	}
}
