// Stand-in for Unity's engine: Camera (orthographic mapping between screen and world) and Screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 1f;
		public float nearClipPlane = -10f;
		public float depth;

		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all) if (c.tag == "MainCamera") return c;
				return all.Length > 0 ? all[0] : null;
			}
		}
		/// <summary>
		/// Unity gives the camera now rendering, which is null outside rendering; this stub always
		/// gives main.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (GameObject go in EngineLoop.SceneObjects)
					foreach (Camera c in go.GetComponents<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
				return list.ToArray();
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// The mapping is orthographic whatever orthographic holds, unlike Unity, which projects in
		/// perspective when it is false.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(v.x / (2f * orthographicSize * aspect) + 0.5f, v.y / (2f * orthographicSize) + 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var local = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			s.z = nearClipPlane;
			return new Ray(ScreenToWorldPoint(s), transform.forward);
		}
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static int sleepTimeout;
	}
}
