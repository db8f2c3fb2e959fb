/*
 * Shows one mission star. Refresh chooses lit, blinking or unlit from the mission's first ability.
 * A coroutine started in Awake runs for the object's whole life, sweeping blinkColor between two
 * colors and painting it only while blinking is on. TurnOn, TurnOff and Blink set the color at
 * once and stop or start the blink particles; PlayFlashAnim plays a separate burst.
 */
using System;
using System.Collections;
using UnityEngine;

public class MissionStarIcon : MonoBehaviour
{
	public GameCard mMission;

	public Color litColor = Color.green;

	public Color unlitColor = Color.white;

	public Color blinkColor1 = Color.white;

	public Color blinkColor2 = Color.green;

	[NonSerialized]
	public Renderer mRenderer;

	[NonSerialized]
	private Color blinkColor;

	public float blinkTime = 1f;

	private bool blinkOn;

	public ParticleSystem flashParticles;

	public ParticleSystem blinkParticles;

	private void Awake()
	{
		mRenderer = GetComponent<Renderer>();
		StartCoroutine(LerpBlinkColor());
	}

	public void Refresh()
	{
		if (mMission == null)
		{
			// With no mission the star hides. Otherwise a used ability wins over a usable one, and
			// a usable one blinks only on its owner's turn.
			gameObject.SetActive(false);
		}
		else if (mMission.Abilities[0].IsUsed)
		{
			TurnOn();
		}
		else if (mMission.Abilities[0].IsUsable(mMission.game) && mMission.owner == mMission.game.currentPlayer)
		{
			Blink();
		}
		else
		{
			TurnOff();
		}
	}

	public void TurnOff()
	{
		SetMaterialColor(unlitColor);
		blinkOn = false;
		if (blinkParticles)
		{
			blinkParticles.Stop();
		}
	}

	public void TurnOn()
	{
		SetMaterialColor(litColor);
		blinkOn = false;
		if (blinkParticles)
		{
			blinkParticles.Stop();
		}
	}

	public void Blink()
	{
		SetMaterialColor(blinkColor);
		blinkOn = true;
		if (blinkParticles && blinkParticles.isStopped)
		{
			blinkParticles.Play();
		}
	}

	private IEnumerator LerpBlinkColor()
	{
		float t = 0f;
		float dir = 1f;
		while (true)
		{
			t += Time.deltaTime * dir;
			// t climbs to blinkTime, then falls back to 0. Color.Lerp clamps t above 1, so with
			// blinkTime 2 the color rests at blinkColor2 for the upper half of each sweep.
			if (t >= blinkTime)
			{
				dir = -1f;
			}
			if (t <= 0f)
			{
				dir = 1f;
			}
			blinkColor = Color.Lerp(blinkColor1, blinkColor2, t);
			if (blinkOn)
			{
				SetMaterialColor(blinkColor);
			}
			yield return null;
		}
	}

	private void SetMaterialColor(Color c)
	{
		// Renderer.material gives this renderer its own material instance, so other stars sharing
		// the material keep their color.
		mRenderer.material.SetColor("_Color", c);
	}

	public void PlayFlashAnim()
	{
		if (flashParticles)
		{
			flashParticles.Play();
		}
	}
}
