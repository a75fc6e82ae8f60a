//---------------------------------------------------------------------------
// A saved value that writes itself as a string for the remote save.
//---------------------------------------------------------------------------
public abstract class RemoteSaveSerializable
{
	public abstract string RemoteSaveSerialize();
}
