/*
 * Shows one difficulty button's selection state by swapping its sprite and label color. A selected
 * button is made non-interactive so it cannot be clicked again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AiDifficultyButtonManager : MonoBehaviour
{
    public Image image;
    public Sprite selectedMode;
    public Sprite deselectedMode;
    public TextMeshProUGUI label;
    public Button button;

    private Color _selectedTextColor;

    void Awake()
    {
        // Captures the label's authored color as the selected color. This must run before any
        // `SetStatus(false)` turns the label gray.
        _selectedTextColor = label.color;
    }

    public void SetStatus(bool isActive)
    {
        if (isActive)
        {
            image.sprite = selectedMode;
            label.color = _selectedTextColor;
        }
        else
        {
            image.sprite = deselectedMode;
            label.color = Color.gray;
        }

        button.interactable = !isActive;
    }
}
