/*
 * Shows the target object only while the slider sits exactly at its minimum value.
 */
using UnityEngine;
using UnityEngine.UI;



public class SliderOnMinEnabler : MonoBehaviour 
{
	public Slider slider;
	public GameObject obj;

	// Use this for initialization
	void Start () 
	{
	}
	
	public void OnSliderUpdate(float val) 
	{
		obj.SetActive(slider.minValue == val ? true : false);
	}

}
