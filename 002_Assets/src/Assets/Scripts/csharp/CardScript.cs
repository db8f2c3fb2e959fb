/*
 * Links a GameCard to its Unity object: it sets the card face from the "hires" asset bundle, keeps
 * that texture when the material is swapped, and shows or hides the discount and base/outpost
 * badges from the game's and campaign's rules. Visibility turns the renderer and collider on or
 * off together, and the selection events switch the highlight object. Static helpers find the
 * script from a GameCard or a GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine.EventSystems;
using TMPro;
using com.belvaro;

public class CardScript : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	public GameCard card;
	public TextMesh textMesh;
	public Renderer cardRenderer;
	public Texture2D cardBackTex;
	public AppUi ui;
	public GameObject detonatorPrefab;
	public GameObject selectionHolder;
	private bool mVisible = true;
	private bool mHidden;
	private Plane mDragPlane;
	private Vector3 mDragOffset;

	public MeshRenderer discountIconPortrait;
	public MeshRenderer discountIconLandscape;
	public TextMeshPro discountTextPortrait;
	public TextMeshPro discountTextLandscape;
	public MeshRenderer baseIcon;
	public MeshRenderer outpostIcon;
	public TextMeshPro baseText;
	public TextMeshPro outpostText;
	private bool mZooming;
	
	public PrefabManager GlowHolder;


	/// <summary>
	/// Once a card has an owner, the discount badges are destroyed for good; for unowned cards,
	/// only the badge that matches the card's layout is shown, and only if the game's cost differs
	/// from the printed trade cost.
	/// </summary>
	public void RefreshDiscountUI()
	{
		if (card.owner != null)
		{
			if (discountIconPortrait)
			{
				Destroy(discountIconPortrait.gameObject);
			}
			if (discountIconLandscape)
			{
				Destroy(discountIconLandscape.gameObject);
			}
		}
		else 
		{
			// For example, a printed cost of 5 that the campaign lowers to 4 shows a "4" badge. An
			// equal cost hides both badges.
			int discountedCost = card.game.GetAcquireCost(card);
			discountIconPortrait.gameObject.SetActive(card.def.tradeCost != discountedCost && !card.def.IsLandscape);
			discountIconLandscape.gameObject.SetActive(card.def.tradeCost != discountedCost && card.def.IsLandscape);
			discountTextPortrait.text = discountedCost.ToString();
			discountTextLandscape.text = discountedCost.ToString();
		}
    }

    public void RefreshBaseUI()
	{
		// A campaign can change whether a base counts as an outpost. The icons appear only when
		// that changes the printed value, and both show the card's current health.
		var myOutpostValue = card.game.Campaign != null ? card.game.Campaign.BaseIsOutpost(card) : card.def.isOutpost;
		if (card.def.IsBase && myOutpostValue != card.def.isOutpost)
		{
            baseIcon.gameObject.SetActive(!myOutpostValue);
            outpostIcon.gameObject.SetActive(myOutpostValue);
            baseText.text = card.CardHealth(card.game).ToString();
            outpostText.text = card.CardHealth(card.game).ToString();
		}
		else
		{
			baseIcon.gameObject.SetActive(false);
			outpostIcon.gameObject.SetActive(false);
		}
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (selectionHolder != null)
        {
            selectionHolder.SetActive(true);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (selectionHolder != null) 
        {
            selectionHolder.SetActive(false);
        }
    }

    /// <summary>
    /// Searches the card's GameObject and its children; returns null when the card or its object is
    /// missing.
    /// </summary>
    public static CardScript Get (GameCard gc)
	{
		return gc != null
				&& gc.gameObject != null
				? gc.gameObject.GetComponentInChildren<CardScript>()
				: null;
	}

	private void addDefs(List<GameCardDef> defs, IEnumerable<GameCard> cards) {
		foreach (GameCard gc in cards) {
			defs.Add(gc.def);
		}
	}

	public void SetHidden() {
        SetFront(LoadCardTexture("cardback25"));
    }

	/// <summary>
	/// Unlike Get, this only looks at the given object itself, not its children.
	/// </summary>
	public static CardScript GetScript (GameObject go)
	{
		return go != null ? go.GetComponent<CardScript>() : null;	
	}

    public static Texture2D LoadCardTexture(string name)
    {
        return BundleManager.Instance.LoadAsset<UnityEngine.Texture2D>("hires", name);
    }

    /// <summary>
    /// Cards that keep an origDef take their face from it rather than from their current def.
    /// </summary>
    public void LoadCardTexture()
    {
        var name = card.def.name;
        if (card.origDef != null)
        {
            name = card.origDef.name;
        }
        var tex = BundleManager.Instance.LoadAsset<UnityEngine.Texture2D>("hires", name);
        SetFront(tex);
    }

    public void SetFront(Texture2D tex) {
        cardRenderer.material.SetTexture("_MainTex", tex);
    }

    /// <summary>
    /// Copies the current _MainTex onto the new material so the card face stays after the swap.
    /// </summary>
    public void SetMat(Material mat)
    {
        var oldTex = cardRenderer.material.GetTexture("_MainTex");
        cardRenderer.material = mat;
        cardRenderer.material.SetTexture("_MainTex", oldTex);

    }

    public Texture FrontTexture {
        get { return cardRenderer.material.GetTexture("_MainTex"); }
    }

    public void SetMaterialColor(Color c) {
        cardRenderer.material.color = c;
		if (discountIconPortrait) {
			discountIconPortrait.material.color = c;
		}
		if (discountIconLandscape) {
			discountIconLandscape.material.color = c;
		}
    }

    public void Detonate() {
        Instantiate(detonatorPrefab, transform.position, transform.rotation);
    }

    public void SetText(string text) {
    }

    /// <summary>
    /// The collider is switched with the renderer, so a hidden card can't be clicked.
    /// </summary>
    public bool Visible {
        get { return mVisible; }
        set {
            mVisible = value;
            cardRenderer.enabled = value;
            GetComponent<Collider>().enabled = value;
        }
    }

    private void cardCallback(object adata, int result) {
        if (result == -1) {
            ui.PopInputHandler();
            return;
        }
        var data = (CardCallbackData)adata;
        string cmd = data.data[result];
    }

    /// <summary>
    /// Logs and skips any texture name that Resources.Load can't find, so dest holds only loaded
    /// textures.
    /// </summary>
    private void LoadTexture(List<Texture2D> dest, string texname) {
        Texture2D tex = (Texture2D)UnityEngine.Resources.Load(texname);
        if (tex == null) {
            QualeniaLogger.Log(texname + " Not Loaded");
        }
        if (tex != null) {
            dest.Add(tex);
        }
    }
}

public static class CardScriptGameObject
{
    /// <summary>
    /// Reads the CardScript on the object itself, not its children.
    /// </summary>
    public static GameCard GetGameCard(this GameObject go) => go.GetComponent<CardScript>().card;
}
