using UnityEngine;

//---------------------------------------------------------------------------
// Payload carried with an LbEventID. Subclasses (EventActor, EventTile...)
// add their own fields; listeners recover them with AsType<T>().
//---------------------------------------------------------------------------
public class LbEventData
{
	public int		miParam0;
	public int		miParam1;
	public float	mfParam;
	public Vector3	mvParam;

	public LbEventData() {}
	public LbEventData(int param0) { miParam0 = param0; }

	public T AsType<T>() where T : LbEventData
	{
		return this as T;
	}
}
