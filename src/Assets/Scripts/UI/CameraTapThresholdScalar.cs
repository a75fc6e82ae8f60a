using UnityEngine;

public class CameraTapThresholdScalar : MonoBehaviour
{
	void Awake ()
	{
		UICamera camera = GetComponent<UICamera>();
		if ( camera != null )
		{
			camera.touchClickThreshold = (float)(Screen.width / 540.0f * 100);
		}
	}
}
