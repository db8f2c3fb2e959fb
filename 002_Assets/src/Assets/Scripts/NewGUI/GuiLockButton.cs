/*
 * A button tied to a purchasable package. While the package is unpurchased it uses the locked
 * style, shows a lock icon and greys a child image. Clicking it then opens a purchase screen
 * instead of sending the normal message. The locked state is read in Start to choose visuals, and
 * again on each click.
 */
using UnityEngine;
using System.Linq;
using com.belvaro;

public class GuiLockButton : GuiButton {
    public string LockStyleName;
    public string UnlockStyleName;

    public PackageNames Package;

    public StartMenuScreen screen;

    /// <summary>
    /// PackageNames.None is never locked. Any other package is locked unless Registration reports
    /// it purchased.
    /// </summary>
    public bool IsLocked {
        get {
            if (Package == PackageNames.None) {
                return false;
            }
            return !Registration.Instance.IsPurchase(Package);
        }
    }

    protected override void HandleButtonClick() {
        if (IsLocked) {
            QualeniaLogger.Log("IsLocked");
            // Stores the name of the first UiScreen found, keeping only the text before the first
            // '(' of its ToString, so the store can return to that screen.
            StoreScreenUI.prevScreen = FindObjectOfType<UiScreen>().ToString().Split('(').First();
            StoreScreenUI.RecordPrevScreen(Package, false);
            // The main package has its own purchase screen. For other packages InitPackage is set
            // before loading, so the expansion screen knows which one to offer. The screen field
            // must be assigned.
            if(Package == PackageNames.MainPackage)
            {
                screen.LoadMenu("BuyMainPackageScreen");
            }
            else
            {
                BuyExpansionScreenUI.InitPackage = Package;
                screen.LoadMenu("BuyExpansionScreenUI");
            }
        } else {
            QualeniaLogger.Log("NotLocked");
            base.HandleButtonClick();
        }
    }
    /// <summary>
    /// Style, lock icon and tint are set once here, so a purchase made later changes these visuals
    /// only when Start runs again on a new instance. A GuiLockIcon must exist on this object or a
    /// child.
    /// </summary>
    public void Start()
    {
        if (IsLocked)
        {
            guiStyleName = LockStyleName;
            this.GetComponentInChildren<GuiLockIcon>().SetLocked(true);
            // The child named "Image" is optional, but when it exists it must carry a GuiImage.
            if (gameObject.transform.Find("Image") != null)
            {
                gameObject.transform.Find("Image").GetComponent<GuiImage>().GuiColor = Color.grey;
            }
        }
        else
        {
            guiStyleName = UnlockStyleName;
            this.GetComponentInChildren<GuiLockIcon>().SetLocked(false);
            if (gameObject.transform.Find("Image") != null)
            {
                gameObject.transform.Find("Image").GetComponent<GuiImage>().GuiColor = Color.white;
            }
        }
    }
    /// <summary>
    /// This method hides GuiButton.CheckClick and runs the click handling directly, without drawing
    /// or any mouse test.
    /// </summary>
    public void CheckClick()
    {
        HandleButtonClick();
    }
}
