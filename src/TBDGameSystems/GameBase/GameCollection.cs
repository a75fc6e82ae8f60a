/*
 * Base for collections of indexed items that subclasses describe by overriding the virtual
 * lookups; the base versions report nothing, so IsIndexInUse stays false until GetSpriteName or
 * HasPrefab is overridden. Two static helpers gather the object names of a set of collections and
 * compute a widget's four corners.
 */
using UnityEngine;

public class GameCollection : MonoBehaviour 
{
	static	public string	msNullSpriteName = "NONE";
	
    public virtual void InitForLevel()
	{}
	
	public PathologicalGames.SpawnPool SetupSpawnPool ( string poolName, Transform parent )
	{
		return null;
	}
	
	public virtual void ApplySpriteAtlasInUseToSprite ( UISprite sprite )
	{
	}
	
	/// <summary>
	/// An index is in use when it has a non-empty sprite name or a prefab.
	/// </summary>
	public virtual bool IsIndexInUse ( int index )
	{
		if ( string.IsNullOrEmpty ( GetSpriteName ( index ) ) && !HasPrefab ( index ))
		{
			return false;
		}
		return true;
	}
	
	public virtual string GetSpriteName ( int index )
	{
		return null;
	}
	
	public virtual bool 	HasPrefab ( int index )
	{
		return false;
	}
	
	public virtual string IDToString ( int index )
	{
		return null;
	}
	
	public virtual string GetInfoString ( int index )
	{
		return null;
	}
	
	/// <summary>
	/// Null entries are skipped and the array is shrunk to the names found, so [A, null, B] gives
	/// {A, B}; a null, empty or all-null array gives null.
	/// </summary>
	static	public string[] GetSetNameList<T>  ( T[] setArray ) where T : GameCollection
	{
		if ( setArray != null && setArray.Length > 0 )
		{
			string[] nameList = new string[ setArray.Length ];
			int nameCount = 0;
			for ( int i = 0; i < setArray.Length; i++ )
			{
				if (setArray[ i ] 	!= null  )
				{
					nameList[ nameCount ] = setArray[ i ].gameObject.name;
					nameCount++;
				}
			}
			if ( nameCount > 0 )
			{
				System.Array.Resize < string > ( ref nameList, nameCount );
				return nameList;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Local corners come from the pivot: with pivotOffset (0.5, 0.5), width 100 and height 40, x
	/// runs -50..50 and y -20..20. Rotation is set to identity while transforming, so the corners
	/// ignore the widget's own rotation, and it is then restored.
	/// </summary>
	public static void CalculateWidgetCorners ( UIWidget w, ref Vector3 corner1, ref Vector3 corner2, ref Vector3 corner3, ref Vector3 corner4 )
	{
		Vector2 pivotOffset = w.pivotOffset;
		float x0 = -pivotOffset.x * w.width;
		float y0 = -pivotOffset.y * w.height;
		float x1 = x0 + w.width;
		float y1 = y0 + w.height;
		Transform wt = w.cachedTransform;
		Quaternion oldRotation = w.cachedTransform.rotation;
		w.cachedTransform.rotation = Quaternion.identity;
		corner1 = wt.TransformPoint ( x0, y0, 0.0f );
		corner2 = wt.TransformPoint ( x0, y1, 0.0f );
		corner3 = wt.TransformPoint ( x1, y1, 0.0f );
		corner4 = wt.TransformPoint ( x1, y0, 0.0f );
		w.cachedTransform.rotation = oldRotation;
	}
}
