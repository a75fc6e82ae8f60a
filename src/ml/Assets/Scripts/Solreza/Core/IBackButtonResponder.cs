//---------------------------------------------------------------------------
// A screen or popup that reacts to the device's back button.
//---------------------------------------------------------------------------
public interface IBackButtonResponder
{
	/// <summary>
	/// Implementers may ignore a press, as LevelInfoWidget does mid-slide.
	/// </summary>
	void BackButtonPressed();
}
