// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIRect, the base of widgets and panels. Plain working replacement, no rendering.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }
}
