using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A card shown large, with a button for each thing the player can do with it. Ships and bases have
// a panel each, as a base lies on its side.
public class ZoomPanelManager : MonoBehaviour
{
    public RawImage cardImage;
    public PrefabManager buttonPrefab;

    private readonly List<GameObject> mButtons = new List<GameObject>();

    public static void SetupPanels(GameCard gameCard, ZoomPanelManager shipPanel, ZoomPanelManager basePanel, ZoomPanelManagerButton[] buttons)
    {
        var shown = gameCard.def.IsLandscape ? basePanel : shipPanel;
        var other = gameCard.def.IsLandscape ? shipPanel : basePanel;
        other.gameObject.SetActive(false);
        shown.Setup(gameCard, buttons);
    }

    private void Setup(GameCard gameCard, ZoomPanelManagerButton[] buttons)
    {
        gameObject.SetActive(true);
        cardImage.texture = CardScript.Get(gameCard).FrontTexture;
        foreach (var b in mButtons)
        {
            Destroy(b);
        }
        mButtons.Clear();
        foreach (var zb in buttons)
        {
            var button = buttonPrefab.InstantiateNew();
            button.GetComponentInChildren<TextSetter>().text = zb.text;
            var action = zb.action;
            button.GetComponent<Button>().onClick.AddListener(() => action());
            mButtons.Add(button);
        }
    }
}
