namespace Game
{
// Kinds of tutorial step (TutStateMachine picks the state that plays each)
public enum TutorialStep
{
	ShowMessage,
	GrantPlayerTool,
	GrantPlayerToolCharge,
	GrantBux,
	PointAtTileToMatch,
	PointAtToolButton,
	PointAtToolTarget,
	MoveToGridPos,
	WaitForStarEarned,
	WaitForClearSlates,
	WaitForTileReachable,
	WaitForZoneTransition,
	WaitForZoneScrolling,
}
} // namespace Game
