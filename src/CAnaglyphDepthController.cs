/*
 * Drives an s3dCamera's interaxial value from a slider, so SetAnaglyphCamera must be called before
 * the slider changes; Start sets the slider to 159.
 */
using UnityEngine;
using UnityEngine.UI;

public class CAnaglyphDepthController : MonoBehaviour
{
	
	public Slider slider;
	
	s3dCamera anaglyphCam;
	
	public static CAnaglyphDepthController Instance;
	
	private CAnaglyphDepthController ()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		slider.value = 159;
	}

	public void OnSlider_Value_Changed (float value)
	{
		anaglyphCam.interaxial = value;
	}
	
	public void SetAnaglyphCamera (s3dCamera cam)
	{
		anaglyphCam = cam;
	}
}
