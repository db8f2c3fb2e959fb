/*
 * Per-frame GUI hook that takes an animation time and draws nothing.
 */
using UnityEngine;

public class GuiScreen
{
    public void OnGui(float animTime)
    {
    }
}
