/// <summary>
/// Settable holder for a selected level index and a just-cleared-gate flag.
/// </summary>
public class ScreenContext
{
	public int SelectedLevelIndex { get; set; }

	public bool JustClearedGate { get; set; }
}
