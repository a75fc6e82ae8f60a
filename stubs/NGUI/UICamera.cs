// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UICamera, which turns screen touches on its Camera into
// messages (OnClick...) sent to the object whose collider was hit.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> sList = new List<UICamera>();

	public static Camera currentCamera;
	public static RaycastHit lastHit;

	public float touchClickThreshold = 40f;

	// The Camera of the first active UICamera.
	public static Camera mainCamera
	{
		get
		{
			sList.RemoveAll(c => c == null);
			foreach (UICamera c in sList)
			{
				Camera cam = c.GetComponent<Camera>();
				if (cam != null) return cam;
			}
			return null;
		}
	}

	void OnEnable() { sList.Add(this); }
	void OnDisable() { sList.Remove(this); }

	// Casts a ray from the screen position through the UI camera; lastHit gets what it hit.
	public static bool Raycast(Vector3 inPos)
	{
		Camera cam = mainCamera;
		if (cam == null) return false;
		RaycastHit hit;
		if (!Physics.Raycast(cam.ScreenPointToRay(inPos), out hit)) return false;
		lastHit = hit;
		currentCamera = cam;
		return true;
	}

	// Delivers an event message to an object, as a touch on it would; objects that are inactive or whose collider
	// is disabled (e.g. a disabled UIButton) cannot be touched.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		currentCamera = mainCamera;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
