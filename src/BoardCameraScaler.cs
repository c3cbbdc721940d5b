/*
 * Sets the main camera's orthographic size once in Awake from the screen aspect ratio and stores
 * it in CURRENT_FOV.
 */
using UnityEngine;

public class BoardCameraScaler : MonoBehaviour 
{
	public static float DEFAULT_CAMERA_SIZE = 4.9f;
	public static float DEFAULT_RATIO       = 1.6f;
	
	public static float CURRENT_FOV         = 0.0f;
	
	void Awake() { 
		RescaleBoardCamera();
	}
	
	private void RescaleBoardCamera()
	{
		float screenRatio = Screen.width / (float)Screen.height;
		
		// Wider screens get a smaller size: 16:9 gives 1.6/1.778 = 0.9 and a size of 4.41. Screens
		// of exactly 4:3, or 2:1 and wider, get 10% more, so 4:3 gives 1.2 × 1.1 × 4.9 ≈ 6.47.
		float ratioScale = DEFAULT_RATIO / screenRatio;
		
		// correction (iPad 4:3 case)
		if (screenRatio == 4.0f / 3.0f || screenRatio >= 2f)
			ratioScale *= 1.1f;//если ровно 4 / 3, то уменьшить зум на 10%
		float newCamSize = ratioScale * DEFAULT_CAMERA_SIZE;
		
		Camera.main.orthographicSize = newCamSize;
		CURRENT_FOV = newCamSize;
	}
}
