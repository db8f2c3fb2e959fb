/*
 * Settings screen that loads sound, music, camera, starfield and animation-speed values into its
 * controls on Start and writes each change back as the controls move. Volumes go through the music
 * controller. The toggles go straight into integer preferences, and the two animation speeds go
 * through preference-backed floats.
 */
using UnityEngine;
using UnityEngine.UI;
using com.belvaro;

public class SettingsScreen : ScreenHelper 
{
	public Slider soundSlider;

	public Slider musicSlider;

    // for fast mode
    public Slider myAnimSlider;
    public Slider oppAnimSlider;

	public Toggle staticCamera;
	public Toggle dynamicStarfield;

	private PrefFloat _myAnim;
	private PrefFloat _oppAnim;

	public void Start() {
		base.Start();
		soundSlider.value = MusicController.Instance.SfxVolume;
		musicSlider.value = MusicController.Instance.MusicVolume;
		staticCamera.isOn = PlayerPrefs.GetInt("starfield.norotate", 0) > 0 ? true : false;
		dynamicStarfield.isOn = PlayerPrefs.GetInt("starfield.dynamic", 0) > 0 ? true : false;
        _myAnim = new PrefFloat("appui.fasteranimation.my", false, 0f);
        _oppAnim = new PrefFloat("appui.fasteranimation.opp", false, 0f);
        // A stored 0, which is also the default when nothing is saved, becomes 1 before it reaches
        // the slider.
        if (_myAnim.Value == 0)
            _myAnim.Value = 1f;
        myAnimSlider.value = _myAnim.Value;
        if (_oppAnim.Value == 0)
            _oppAnim.Value = 1f;
        oppAnimSlider.value = _oppAnim.Value;

    }
	
	public void OnSoundSliderUpdate(float val) {
		// Roundabout way to turn fully off
		if(val <= -60) val = -80;

		// Any value at or below -60 is pushed to -80; for example, -62 becomes -80 while -59
		// passes through unchanged.
		MusicController.Instance.SfxVolume = val;
	}
	
	/// <summary>
	/// Same cut-off as the sound slider.
	/// </summary>
	public void OnMusicSliderUpdate(float val) {
		// Roundabout way to turn fully off
		if(val <= -60) val = -80;

		MusicController.Instance.MusicVolume = val;
	}

    public void OnMyAnimSliderUpdate(float val)
    {
        _myAnim.Value = val;
    }

    public void OnOppAnimSliderUpdate(float val)
    {
        _oppAnim.Value = val;
    }

    public void OnStaticCameraClick(bool isOn) {
		PlayerPrefs.SetInt("starfield.norotate", isOn ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void OnDynamicStarfieldClick(bool isOn) {
		PlayerPrefs.SetInt("starfield.dynamic", isOn ? 1 : 0);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Records settings as the screen to return to before pushing the store screen.
	/// </summary>
	public void GoStore() {
		StoreScreenUI.prevScreen = "settings";
		StoreScreenUI.RecordPrevScreen(PackageNames.MainPackage, false);
		LoadMenu("BuyMainPackageScreen");
	}

	public void ContactUs() {
		Application.OpenURL("http://game.example/contact-us/");
	}
}
