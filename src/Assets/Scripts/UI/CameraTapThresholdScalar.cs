/*
 * Scales the UI camera's tap threshold with screen width: 1080 pixels gives 200.
 */
using UnityEngine;

public class CameraTapThresholdScalar : MonoBehaviour
{
	void Awake ()
	{
		UICamera camera = GetComponent<UICamera>();
		if ( camera != null )
		{
			camera.touchClickThreshold = Screen.width / 540.0f * 100;
		}
	}
}
