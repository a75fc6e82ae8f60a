// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIRoot. Scales the UI so one unit is one virtual pixel of a manualHeight-tall screen.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	void OnEnable() { list.RemoveAll(r => r == null); list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start() { Update(); }

	// The UI camera is orthographic with size 1: 2 world units span the screen height.
	void Update()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
