/*
 * A lock overlay image whose drawing is switched by SetLocked, which enables or disables the
 * component so its OnGUI runs only while locked.
 */
using UnityEngine;

public class GuiLockIcon : GuiImage {

    public void SetLocked(bool isLocked) {
        enabled = isLocked;
    }
	
}
