/*
 * Ok returns to the main menu through the first AppUi found. SetWonCard sets the label at once and
 * assigns the hi-res texture when the async load calls back.
 */
using UnityEngine;
using System;
using com.belvaro;

public class EndGameScreen : MonoBehaviour
{
	public GuiImage wonCard;
	public GuiLabel rewardsLabel;

	void Ok()
	{
		var appUi = GameObject.FindObjectOfType<AppUi>();
		appUi.BackToMainMenu();
	}
	
	public void SetWonCard(string cardName, int count)
	{

		TextureLoader.Instance.LoadTextureAsyn("hires/" + cardName.ToLower(), cardName, delegate(Texture2D tex2D){
			wonCard.texture = tex2D;
		});

		rewardsLabel.text = "Earned " + cardName;
		QualeniaLogger.LogError("hires/" +  cardName);
	}
}
