using UnityEngine;

//---------------------------------------------------------------------------
// Small helpers shared by the whole game.
//---------------------------------------------------------------------------
public static class LbUtil
{
	public const float	mcZeroClampEpsilon = 0.0001f;

	//------------------------------------------------------
	// Ranges (inclusive at both ends)
	//------------------------------------------------------
	public static bool INRANGE(int value, int min, int max)
	{
		// Both ends count: INRANGE(5, 0, 5) is true.
		return value >= min && value <= max;
	}

	public static bool INRANGE(float value, float min, float max)
	{
		return value >= min && value <= max;
	}

	// Components too close to zero become exactly zero.
	public static Vector3 ZEROCLAMP(Vector3 v)
	{
		// Example: (0.00005, 2, -0.00003) becomes (0, 2, 0).
		if (Mathf.Abs(v.x) < mcZeroClampEpsilon) v.x = 0.0f;
		if (Mathf.Abs(v.y) < mcZeroClampEpsilon) v.y = 0.0f;
		if (Mathf.Abs(v.z) < mcZeroClampEpsilon) v.z = 0.0f;
		return v;
	}

	//------------------------------------------------------
	// Names stored as hash codes (inspector data): index of the name, or -1.
	//------------------------------------------------------
	public static int FindIndexFromHashCodeInList(int hashCode, string[] names)
	{
		if (names == null)
			return -1;

		for (int index = 0; index < names.Length; index++)
		{
			// Null names are skipped, and the first name whose hash matches wins.
			if (names[index] != null && names[index].GetHashCode() == hashCode)
				return index;
		}
		return -1;
	}

	//------------------------------------------------------
	// Hierarchy
	//------------------------------------------------------
	// Instantiates the prefab under the parent, keeping its local layout at the origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
			return null;

		// A null parent leaves the instance at the scene root with the prefab's own transform.
		GameObject child = Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform xform = child.transform;
			// false keeps the local values, which are then reset so the child sits at the parent's
			// origin.
			xform.SetParent(parent.transform, false);
			xform.localPosition = Vector3.zero;
			xform.localRotation = Quaternion.identity;
			xform.localScale = Vector3.one;
			child.layer = parent.layer;
		}
		return child;
	}

	// The first T on the object itself or on one of its parents.
	public static T GetComponentInParents<T>(GameObject go) where T : Component
	{
		// The search starts on the object itself. A null object gives null.
		for (Transform xform = (go != null ? go.transform : null); xform != null; xform = xform.parent)
		{
			T component = xform.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	public static void TagRecursively(Transform root, string tag)
	{
		if (root == null)
			return;

		// The root is tagged too, then every descendant.
		root.gameObject.tag = tag;
		foreach (Transform child in root)
			TagRecursively(child, tag);
	}
}
