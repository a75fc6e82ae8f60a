using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Destroy Enemies")]
public class PlayerToolDestroyAllEnemies : HeroAbility {
    public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.DestroyAllEnemies; }

	protected override void OnUseButtonBegin(bool finishImmediately = true ) {
		// This event will clear away all enemies in the current zone, regardless of aggro.
		MonoSingleton<LbEventSys>.Instance.Broadcast( LbEventID.ActorKillEnemiesInZone );

		base.OnUseButtonBegin( finishImmediately );
	}

	#region Mono
	private void	Start( ) {
	}

	private void	Update( ) {
	}
	#endregion

    #region Methods
    #endregion
}
