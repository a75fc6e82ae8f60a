/*
 * Sets the attached camera's orthographic size once, on wake, from the screen's shape.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
class CutsceneCameraScaler : MonoBehaviour 
{
	void Awake () 
	{
        const float DEFAULT_CAMERA_SIZE = 480f;
        float aspectRatio = Screen.height/(float)Screen.width;
        // A 1080x1920 screen gives a ratio of 16/9, so the size stays at 480.
        GetComponent<Camera>().orthographicSize = DEFAULT_CAMERA_SIZE * (aspectRatio / (16.0f/9.0f));
	}
}
