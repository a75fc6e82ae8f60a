//---------------------------------------------------------------------------
// Options a state can carry through its LbState.StateDef (by name hash).
//---------------------------------------------------------------------------
public enum LbStateOptions
{
	None = 0,
}
