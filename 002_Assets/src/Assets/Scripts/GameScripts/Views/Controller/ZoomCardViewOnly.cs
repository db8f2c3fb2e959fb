/* ZoomCardViewOnly.cs
 * Opens up popup to zoom in on card.
 * Landscape cards are rotated.
 */

using UnityEngine;

public class ZoomCardViewOnly : MonoBehaviour
{
    // Variables
    public MeshRenderer cardImage;
    public GameObject viewCardObject;

    public void ZoomCard(GameObject o)
    {
        // Requires a CardScript on the object.
        CardScript cs = o.GetComponent<CardScript>();
        GameCard card = cs.card;

        string cardName = card.def.name;
        cardImage.material = cs.cardRenderer.material;
        gameObject.SetActive(true);
        // Landscape cards turn -90 degrees about Z to show upright; others reset to 0.
        viewCardObject.transform.localRotation = Quaternion.Euler(0, 0, card.def.IsLandscape ? -90 : 0);
    }
}
