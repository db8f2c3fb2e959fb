using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityExtensions;

public class MissionIntroZoomCardScript : MonoBehaviour
{
	public GuiImage cardImage;
	public GuiButton cancelPlane;
	public void ViewCard(GameCardDef def)
	{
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
public class MissionStarsHandler : MonoBehaviour
{
	public List<MissionStarIcon> stars;

	public List<GameCard> mMissions;

	public void SetMissions(List<GameCard> missions)
	{
		mMissions = missions;
		Refresh();
	}

	public void Refresh(bool forceOff = false)
	{
		if (forceOff || mMissions == null || mMissions.Count == 0)
		{
			stars.ForEach(delegate(MissionStarIcon s)
			{
				s.gameObject.SetActive(false);
			});
			return;
		}
		int usedCount = mMissions.Count((GameCard m) => m.Abilities[0].IsUsed);
		int usableCount = mMissions.Count((GameCard m) => !m.Abilities[0].IsUsed && m.Abilities[0].IsUsable(m.game) && m.owner == m.game.currentPlayer);
		foreach (MissionStarIcon star in stars)
		{
			if (usedCount > 0)
			{
				AppUi.Instance.animController.Add(() => star.TurnOn());
				usedCount--;
			}
			else if (usableCount > 0)
			{
				AppUi.Instance.animController.Add(() => star.Blink());
				usableCount--;
			}
			else
			{
				AppUi.Instance.animController.Add(() => star.TurnOff());
			}
		}
	}

	public void DeactivateStars()
	{
		Refresh(forceOff: true);
	}
}
public class SrNetworkFullGameClientData
{
	public int p1auth = 50;

	public int p2auth = 50;
}
public class SrNetworkFullGameMmData
{
	public string[] expansions;
}

public class SrNetworkFullGame
{
	[JsonProperty(Required = Required.Always)]
	public int gameid;

	[JsonProperty(Required = Required.Always)]
	public DateTime lastturntime;

	[JsonProperty(Required = Required.Always)]
	public string rowversion;

	[JsonProperty(Required = Required.Always)]
	public string player1name;

	[JsonProperty(Required = Required.Always)]
	public string player2name;

	[JsonProperty(Required = Required.Always)]
	public int gameseed;

	[JsonProperty(Required = Required.Always)]
	public int lastmoveorder;

	[JsonProperty(Required = Required.Always)]
	public int currentplayeridx;

	[JsonProperty(Required = Required.Always)]
	public int winneridx;

	[JsonProperty(Required = Required.Always)]
	public string endreason;

	[JsonProperty(Required = Required.Always)]
	[JsonConverter(typeof(StringEnumConverter))]
	public SrGameSourceEnum source;

	[JsonProperty(Required = Required.Always)]
	[JsonConverter(typeof(StringEnumConverter))]
	public SrNetworkTimingEnum timing;

	[JsonProperty(Required = Required.Always)]
	public string player1avatar;

	[JsonProperty(Required = Required.Always)]
	public string player2avatar;

	[JsonProperty(Required = Required.Always)]
	public SpecialEffect[] player1cosmetics;

	[JsonProperty(Required = Required.Always)]
	public SpecialEffect[] player2cosmetics;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGameClientData clientdata;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGameMmData mmdata;

	[JsonProperty]
	public bool isleaguegame;

	public float player1secondsleft = -1f;

	public float player2secondsleft = -1f;
}
public class SrNetworkListMovesFullReturn
{
	[JsonProperty(Required = Required.Always)]
	public SrNetworkFullGame game;

	[JsonProperty(Required = Required.Always)]
	public string rowversion;

	[JsonProperty(Required = Required.Always)]
	public string websocketgameurl;

	[JsonProperty(Required = Required.Default)]
	public string scenariourl;

	[JsonProperty(Required = Required.Always)]
	public SrNetworkMoveInfo[] moves;
}
