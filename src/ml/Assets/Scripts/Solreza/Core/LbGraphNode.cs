using System;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------------
// A node of an LbGraph, living on a GameObject. Edges are kept on the node.
// A hibernated node (marked so, or switched off in the scene) is left out of
// path searches.
//---------------------------------------------------------------------------
public class LbGraphNode : MonoBehaviour
{
	[NonSerialized]
	public List<LbGraphNode>	mEdges = new List<LbGraphNode>();
	[NonSerialized]
	public int					mNodeNameHashCode;
	[NonSerialized]
	protected bool				mbNodeHibernated;

	public Transform mXform
	{
		get { return transform; }
	}

	//------------------------------------------------------
	public virtual void Awake()
	{
		InitGraphNodeParams();
	}

	public virtual void OnSpawned()
	{
		mbNodeHibernated = false;
	}

	// Called again whenever the node is renamed.
	public void InitGraphNodeParams()
	{
		mNodeNameHashCode = name.GetHashCode();
	}

	//------------------------------------------------------
	// Hibernation
	//------------------------------------------------------
	public bool NodeHibernated(bool hibernate)
	{
		mbNodeHibernated = hibernate;
		return mbNodeHibernated;
	}

	public bool IsNodeHibernated()
	{
		return mbNodeHibernated || !gameObject.activeInHierarchy;
	}

	//------------------------------------------------------
	// Position
	//------------------------------------------------------
	public virtual Vector3 GetPosition()
	{
		return mXform.position;
	}

	public virtual Vector3 GetGraphPosition(bool centered = true)
	{
		return mXform.position;
	}

	public void SetPosition(Vector3 position)
	{
		mXform.position = position;
	}

	public void SetPosition(float x, float y)
	{
		mXform.position = new Vector3(x, y, mXform.position.z);
	}

	public void SetLocalPosition(float x, float y, float z)
	{
		mXform.localPosition = new Vector3(x, y, z);
	}
}
