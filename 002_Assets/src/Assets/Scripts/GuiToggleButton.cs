/*
 * Extends a button into an on/off toggle with lockable content. Awake loads the state from an int
 * PlayerPrefs key, and Start and the Toggled setter swap the on/off child objects, lock overlay
 * and style name to match. A click flips and saves the state, or, when the button's package is not
 * purchased, opens a purchase screen from the enclosing StartMenuScreen.
 */
using System;
using System.Linq;
using com.belvaro;
using UnityEngine;

//Extends Button--Turns the button into an On/Off toggle that also supports locking

public class GuiToggleButton : GuiButton
{
    public string offStyle;
    public string onStyle;
    
    public GameObject onContent;
    public GameObject offContent;
    public GameObject lockContent;

    public PackageNames lockType = PackageNames.None;

    public string prefName;

    public bool ReadOnly;

    public bool Toggled
    {
        get { return mToggle; }
        set
        {
            mToggle = value;
            UpdateStyle();
        }
    }

    public PackageNames Package { get { return lockType; } }

    public bool IsLocked
    {
        get
        {
            if (lockType == PackageNames.None)
            {
                return false;
            }

            // Locked whenever the package is anything but None and the registration reports no
            // purchase for it.
            return !Registration.Instance.IsPurchase(lockType);
        }
    }

    void SetLock(bool v)
    {
        if (lockContent != null)
        {
            lockContent.SetActive(v);
        }
    }

    void UpdateStyle()
    {
        // Both content objects must be assigned; the lock overlay may be left empty.
        onContent.SetActive(Toggled);
        offContent.SetActive(!Toggled);
        
        SetLock(IsLocked);
        
        if (!Toggled)
        {
            guiStyleName = offStyle;
        }
        else
        {
            guiStyleName = onStyle;
        }
    }

    public bool mToggle = false;

    void LoadPref()
    {
        // A locked button, or one with no pref name, always starts off whatever is stored.
        if (IsLocked || string.IsNullOrEmpty(prefName))
        {
            mToggle = false;
        }
        else
        {
            bool val =  PlayerPrefs.GetInt(prefName) > 0 ? true : false;
            QualeniaLogger.Log(String.Format("Load Pref {0} v={1}", prefName, val));
            mToggle = val;
        }
    }

    public void SetPref(string pref)
    {
        prefName = pref;
        LoadPref();
    }

    public void Awake()
    {
        LoadPref();
    }

    public void Start()
    {
        UpdateStyle();
    }

    /// <summary>
    /// Walks up from this object through its parents and returns the first StartMenuScreen found,
    /// or null past the root.
    /// </summary>
    StartMenuScreen screen
    {
        get
        {
            Transform t = transform;

            for (;;)
            {
                if (t == null)
                {
                    return null;
                }

                StartMenuScreen s = t.gameObject.GetComponent<StartMenuScreen>();

                if (s != null)
                {
                    return s;
                }

                t = t.parent;
            }
        }
    }

    protected override void HandleButtonClick()
    {
        if (!ControlEnabled || ReadOnly)
        {
            return;
        }

        if (IsLocked)
        {
            // Keeps the text before the first '(' of the active UiScreen's Unity name string,
            // dropping the appended type name.
            StoreScreenUI.prevScreen = UnityEngine.Object.FindObjectOfType<UiScreen>().ToString().Split('(').First();
            StoreScreenUI.RecordPrevScreen(lockType, false);
            if (lockType == PackageNames.MainPackage)
            {
                screen.LoadMenu("BuyMainPackageScreen");
            }
            else
            {
                BuyExpansionScreenUI.InitPackage = lockType;
                screen.LoadMenu("BuyExpansionScreenUI");
            }
        }
        else
        {
            if (target != null)
            {
                base.HandleButtonClick();
            }
            else
            {
                Toggled = !Toggled;
            }
            
            // Saves whatever Toggled holds after the click, so a click handled by the target
            // stores the state as the base handler left it.
            if (!string.IsNullOrEmpty(prefName))
            {
                PlayerPrefs.SetInt(prefName, Toggled ? 1 : 0);
                QualeniaLogger.Log(String.Format("Save Pref {0} v={1}", prefName, Toggled));
                PlayerPrefs.Save();
            }
        }
    }
}
