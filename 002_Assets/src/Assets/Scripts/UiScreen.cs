using UnityEngine;

// A screen of a menu scene; its object's name is the name the code pushes it by.
public class UiScreen : MonoBehaviour
{
    public UiNavManager navManager;
}
