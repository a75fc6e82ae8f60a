//---------------------------------------------------------------------------
// Anything that can be sent or broadcast an event. Returns true when handled.
//---------------------------------------------------------------------------
public interface ILbEventListener
{
	bool NotifyEvent(LbEventID eventID, LbEventData data = null);
}
