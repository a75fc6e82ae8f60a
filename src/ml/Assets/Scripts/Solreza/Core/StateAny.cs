/*
 * Subclasses LbState without adding members; its constructor only calls the base constructor.
 */
using UnityEngine;

public class StateAny : LbState
{
	public StateAny() : base() {}
}
