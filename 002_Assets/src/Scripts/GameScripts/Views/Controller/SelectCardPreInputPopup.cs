using UnityEngine;
using UnityEngine.UI;

// The bar over the board while the player picks cards: what to pick, and the button that confirms the pick.
public class SelectCardPreInputPopup : MonoBehaviour
{
    public AnchorScript anchorScript;
    public Text description;
    public GameObject okButton;
    public Text okButtonText;
}
