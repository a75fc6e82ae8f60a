using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Zones/Standard")]
public class BoardZoneStandard : BoardZone
{
	public BoardZoneStandard()
	{
	}

	public override void InitForLevel()
	{
		ClearRules();
		SetRule(Rules.UsesPathNodes);		// pulls nodes from the normal spawners on the grid
		SetRule(Rules.OneActorPerPathNode);
		SetRule(Rules.UsesDefaultActorSpawning);

		base.InitForLevel();
	}
}
