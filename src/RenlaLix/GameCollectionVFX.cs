/*
 * Plays pooled particle effects on actors and board tiles. InitForGame registers one
 * PathologicalGames prefab pool per distinct prefab, in "ActorVFXPool" or "TileVFXPool", but only
 * if those pools already exist. The Attach and Spawn methods pick a prefab from the inspector-set
 * descriptor arrays by effect, type, match type, group or name. They then spawn it from its pool,
 * parent it, play it and record it in one of two managed arrays. Update returns finished instances
 * to their pools every frame, and DespawnAllVFX clears everything when NotifyEvent gets one of the
 * three events Start subscribes to.
 */
using UnityEngine;

using PathologicalGames;


[AddComponentMenu("GamePlay Systems/MatchZ/Manager/GameCollectionVFX")]
public class GameCollectionVFX : MonoBehaviour, ILbEventListener
{
	/// <summary>
	/// Actor effect descriptors. FindActorVFXPrefab searches them in order, and
	/// SetupActorVfxPrefabPoolFromList makes their prefab pools.
	/// </summary>
	public ActorVFXDesc[] maVFXPrefabsActor;
	
	/// <summary>
	/// FindTileVFXPrefab picks one of these arrays by effect. Matched uses the match array,
	/// Explosion and ExplosionEnemy use the explosion array, Spawned and Despawned use the spawn
	/// array, and every other effect uses this general array.
	/// </summary>
	public TileVFXDesc[] maVFXPrefabsTile;
	public TileVFXDesc[] maVFXPrefabsTileMatch;
	public TileVFXDesc[] maVFXPrefabsTileExplosion;
	public TileVFXDesc[] maVFXPrefabsTileSpawn;
	
    public enum ActorEffect
    {
        UNCLASSIFIED = 0,
        Damaged,
        Death,  
        Spawn,
        Despawn
    }
    
    public enum GroupFilter
    {
    	UNCLASSIFIED = 0,
    	
    	BasicTiles,
    	ComboTiles,
    	DropTiles,
		PowerUpTiles,
		CollectibleTiles,
		ProjectileTiles,
		GridTiles,
		AttachedFromScript
	};
	
	public enum TileEffect
	{
		UNCLASSIFIED = 0,
		
		Matched,
		Combined,
		Explosion,
		ExplosionEnemy,
		
		Damaged,
		DamagedEnemy,
		
		Destroyed,
		DestroyedEnemy,
		
		Spawned,
		Despawned,
		
		DestroyedWhip,	
		DestroyedMonkey,
		
		Attract,
		Reveal
	};

	/// <summary>
	/// Live instances, with capacities 50 and 125. If AddItem gives an index that fails
	/// IsValidItemIndex, the spawn methods despawn the new instance and return null.
	/// </summary>
	protected LbManagedArray<ParticleSystem> maVFXInstActor = new LbManagedArray<ParticleSystem>(50);
	protected LbManagedArray<ParticleSystem> maVFXInstTile = new LbManagedArray<ParticleSystem>(125);
	
	/// <summary>
	/// When a named pool is missing, its prefab pools are not set up. All four tile arrays share
	/// TileVFXPool, so a prefab listed in several arrays gets its preload count only from the first
	/// list that creates its pool. Later lists find the pool through GetPrefabPool and leave it as
	/// it is.
	/// </summary>
	public void InitForGame()
	{
		if (PoolManager.Pools.ContainsKey("ActorVFXPool"))
		{
			SetupActorVfxPrefabPoolFromList(maVFXPrefabsActor);
		}
		else {
		}
		
		if (PoolManager.Pools.ContainsKey("TileVFXPool"))
		{
			SetupTileVfxPrefabPoolFromList(maVFXPrefabsTile);
            SetupTileVfxPrefabPoolFromList(maVFXPrefabsTileMatch);
			SetupTileVfxPrefabPoolFromList(maVFXPrefabsTileExplosion);
			SetupTileVfxPrefabPoolFromList(maVFXPrefabsTileSpawn);
		}
		else {
		}
	}
	
	public void DeinitForGame()
	{
	}
	
	/// <summary>
	/// Every live instance is cleared, stopped, unparented and returned to its pool. Then each
	/// tracking array is emptied in one call instead of item by item.
	/// </summary>
	public void DespawnAllVFX()
	{
		int i = maVFXInstActor.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstActor[i];
			if (vfx != null)
			{
				DespawnActorVFX(vfx);
			}
			i = maVFXInstActor.NextItemIndex(i);
		}
		maVFXInstActor.RemoveAllItems();
		
		i = maVFXInstTile.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstTile[i];
			if (vfx != null)
			{
				DespawnTileVFX(vfx);
			}
			i = maVFXInstTile.NextItemIndex(i);
		}
		maVFXInstTile.RemoveAllItems();
	}

	/// <summary>
	/// Awards not listed, such as None, give UNCLASSIFIED. For example, x5 gives Matched, LineCross
	/// gives Explosion, EnemyHit gives DamagedEnemy and EnemyCross1x1 gives ExplosionEnemy.
	/// </summary>
	public TileEffect GetTileEffectForMatch(Game.MatchAward award)
	{
		TileEffect effect = TileEffect.UNCLASSIFIED;
		
		switch (award)
		{
		case Game.MatchAward.None: break;
			
		case Game.MatchAward.x3: effect = TileEffect.Matched; break;
		case Game.MatchAward.x4: effect = TileEffect.Matched; break;
		case Game.MatchAward.x5: effect = TileEffect.Matched; break;
		case Game.MatchAward.x6: effect = TileEffect.Matched; break;
		case Game.MatchAward.x7: effect = TileEffect.Matched; break;
		case Game.MatchAward.x8: effect = TileEffect.Matched; break;
		case Game.MatchAward.x9: effect = TileEffect.Matched; break;
		case Game.MatchAward.x10: effect = TileEffect.Matched; break;
			
		case Game.MatchAward.BlastAll1x1: effect = TileEffect.Explosion; break;
		case Game.MatchAward.BlastAll3x3: effect = TileEffect.Explosion; break;
		case Game.MatchAward.BlastEnemyAutoKill: effect = TileEffect.Explosion; break;
		case Game.MatchAward.BlastRainbow: effect = TileEffect.Explosion; break;
			
		case Game.MatchAward.StrikeWhip: effect = TileEffect.DestroyedWhip; break;
		case Game.MatchAward.StrikeMonkey: effect = TileEffect.DestroyedMonkey; break;
			
		case Game.MatchAward.Line: effect = TileEffect.Explosion; break;
		case Game.MatchAward.LineLine: effect = TileEffect.Explosion; break;
		case Game.MatchAward.Cross: effect = TileEffect.Explosion; break;
		case Game.MatchAward.LineCross: effect = TileEffect.Explosion; break;
		case Game.MatchAward.CrossCross: effect = TileEffect.Explosion; break;
		case Game.MatchAward.Rainbow: effect = TileEffect.Explosion; break;
		case Game.MatchAward.SuperRainbow: effect = TileEffect.Explosion; break;
		case Game.MatchAward.LineRainbow: effect = TileEffect.Explosion; break;
		case Game.MatchAward.CrossRainbow: effect = TileEffect.Explosion; break;
			
		case Game.MatchAward.EnemyHit: effect = TileEffect.DamagedEnemy; break;
		case Game.MatchAward.EnemyBlast3x3: effect = TileEffect.ExplosionEnemy; break;
		case Game.MatchAward.EnemyCross1x1: effect = TileEffect.ExplosionEnemy; break;
		}
		
		return (effect);
	}
	
	/// <summary>
	/// Only these four effects count as explosive.
	/// </summary>
	public bool IsEffectExplosive(TileEffect effect)
	{
		if ((effect == TileEffect.Explosion)
		||  (effect == TileEffect.ExplosionEnemy)
		||  (effect == TileEffect.DestroyedWhip)
		||  (effect == TileEffect.DestroyedMonkey))
			return (true);
		
		return (false);
	}
	
	/// <summary>
	/// For example, StrikeWhip maps to DestroyedWhip and so is explosive, while x3 maps to Matched
	/// and is not.
	/// </summary>
	public bool IsEffectExplosive(Game.MatchAward award)
	{
		TileEffect effect = GetTileEffectForMatch(award);
		return (IsEffectExplosive(effect));
	}
	
	/// <summary>
	/// Spawns at the world position pos without parenting, so the effect stays where it was spawned
	/// even if the actor moves.
	/// </summary>
	public ParticleSystem SpawnVFX(Actor actor, Vector3 pos, ParticleSystem vfxPrefab)
	{
		return SpawnActorVFX(actor, pos, vfxPrefab, false);
	}
	
	/// <summary>
	/// Attached variants spawn at the origin, and ParentVFX then places them on the actor at the
	/// prefab's own local offset.
	/// </summary>
	public ParticleSystem AttachVFX(Actor actor, ParticleSystem vfxPrefab)
	{
		return SpawnActorVFX(actor, Vector3.zero, vfxPrefab, true);
	}
	/// <summary>
	/// If no descriptor matches, the prefab is null, and SpawnActorVFX spawns nothing and returns
	/// null.
	/// </summary>
	public ParticleSystem AttachVFX(Actor actor, ActorEffect effectDesired)
	{
		ParticleSystem vfxPrefab = FindActorVFXPrefab(actor, effectDesired);
            
		return SpawnActorVFX(actor, Vector3.zero, vfxPrefab, true);
	}
	/// <summary>
	/// The prefab's object name must match exactly, and the first match in maVFXPrefabsActor wins.
	/// </summary>
	public ParticleSystem AttachVFXByName(Actor actor, string name)
	{
		var vfxPrefab = FindActorVFXPrefab(name);
		
		return SpawnActorVFX(actor, Vector3.zero, vfxPrefab, true);
	}
	
	/// <summary>
	/// Effects are moved back under the board panel instead of being despawned. Looping ones are
	/// cleared and stopped, so Update returns them to the pool once isPlaying is false. One-shot
	/// effects keep playing where they are.
	/// </summary>
	public void DetachAllVFX(Actor actor)
	{
		int i = maVFXInstActor.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstActor[i];
			
			if (vfx.transform.parent == actor.transform)
			{
				UnparentVFX(vfx);
				
				if (vfx.loop)
				{
					vfx.Clear(true);
					vfx.Stop(true);
				}
			}
			
			i = maVFXInstActor.NextItemIndex(i);
		}
	}
	
	/// <summary>
	/// Vertical motion rotates the effect 90 degrees about Z. Any other motion keeps the prefab
	/// upright.
	/// </summary>
	public ParticleSystem AttachVFX(Tile tile, ParticleSystem vfxPrefab, Tile.MotionType motion = Tile.MotionType.Unspecified)
	{
		Quaternion rotation = Quaternion.identity;

		if (motion == Tile.MotionType.Vertical)
		{
			rotation = Quaternion.AngleAxis(90.0f, Vector3.forward);
		}
		
		ParticleSystem ps = SpawnTileVFX(tile, vfxPrefab, rotation);
		
		return (ps);
	}
	/// <summary>
	/// Picks a prefab for the effect, then spawns it under the tile. It returns null when the
	/// general tile array or the tile is null, even for effects that are looked up in the other
	/// arrays.
	/// </summary>
	public ParticleSystem AttachVFX(Tile tile, TileEffect effectDesired)
	{
		if ((maVFXPrefabsTile == null) || (tile == null))
			return (null);
		
		BoardManager board = GameControl.Board();
		
		Quaternion rotation = Quaternion.identity;
		ParticleSystem vfxPrefab = null;
		
		switch (effectDesired)
		{
		case TileEffect.Attract: 
			// Attract is looked up by tile type and by the tile's group filter.
			vfxPrefab = FindTileVFXPrefab(TileEffect.Attract, tile.mTileType, group: tile.mVFXGroupFilter);
			break;
			
		case TileEffect.Matched: 
			// Player match awards choose the lookup by tile kind. Basic and collectible tiles use
			// their own match type, prop tiles use their tile type, and grid tiles use the match
			// type of the award.
			if (MatchTracker.IsPlayerMatchAward(tile.mMatchAwarded))
			{
				if (tile.IsBasicGameTile() || tile.IsCollectibleGameTile())
				{
					vfxPrefab = FindTileVFXPrefab(TileEffect.Matched, matchTypeDesired: tile.mTileMatchType, group: tile.mVFXGroupFilter);
				}
				
				else if (tile.IsPropTile())
				{
					vfxPrefab = FindTileVFXPrefab(TileEffect.Matched, tile.mTileType, group: tile.mVFXGroupFilter);
				}
				
				else if (tile.IsGridTile())
				{
					vfxPrefab = FindTileVFXPrefab(TileEffect.Matched, matchTypeDesired: tile.mMatchTypeOfAward, group: tile.mVFXGroupFilter);
					
					// Grid tiles turn toward a matched neighbour, checked in this order: column -
					// 1 gives -90 degrees, column + 1 gives 90, and row - 1 gives 180. Neighbours
					// matched by the Adjacent award are ignored. If none qualifies, the rotation
					// stays identity. For example, if only the tile at column + 1 is matched with
					// x3, the rotation is 90.
					Tile nbrTile = board.GetMatchableTileAtGPos(tile.mGPos.mCol - 1, tile.mGPos.mRow);
					if ((nbrTile != null) && nbrTile.IsMatched() && (nbrTile.mMatchAwarded != Game.MatchAward.Adjacent))
					{
						rotation = Quaternion.AngleAxis(-90.0f, Vector3.forward);
					}
					else {
						nbrTile = board.GetMatchableTileAtGPos(tile.mGPos.mCol + 1, tile.mGPos.mRow);
						if ((nbrTile != null) && nbrTile.IsMatched() && (nbrTile.mMatchAwarded != Game.MatchAward.Adjacent))
						{
							rotation = Quaternion.AngleAxis(90.0f, Vector3.forward);
						}
						else {
							nbrTile = board.GetMatchableTileAtGPos(tile.mGPos.mCol, tile.mGPos.mRow - 1);
							if ((nbrTile != null) && nbrTile.IsMatched() && (nbrTile.mMatchAwarded != Game.MatchAward.Adjacent))
							{
								rotation = Quaternion.AngleAxis(180.0f, Vector3.forward);
							}
						}
					}
				}
			}
			else if (tile.IsPowerupTile())
			{
				// Treasure power-ups are looked up by tile type, and other power-ups only by
				// group.
				if (tile.IsPowerupTileTreasure(false))
				{
					vfxPrefab = FindTileVFXPrefab(TileEffect.Matched, tile.mTileType, group: tile.mVFXGroupFilter);
				}
				else {
					vfxPrefab = FindTileVFXPrefab(TileEffect.Matched, group: tile.mVFXGroupFilter);
				}
			}
			
			// The fallback finds the first Matched descriptor that sets no group, tile type or
			// match type, because the default arguments skip every restricted entry.
			if (vfxPrefab == null)
			{
				vfxPrefab = FindTileVFXPrefab(TileEffect.Matched);
			}
			break;
			
		case TileEffect.Explosion: 
			// Only rainbow bomb combos get an explosion here, looked up by type and match type.
			// Other combo tiles leave vfxPrefab null, so nothing spawns. Non-combo tiles use the
			// explosion entry that has no restrictions.
			if (tile.IsComboGameTile())
			{
				if (tile.mTileType == Tile.Type.ComboRainbowBomb )
				{
					vfxPrefab = FindTileVFXPrefab(TileEffect.Explosion, tile.mTileType, tile.GetMatchType());
				}
			}
            else
            {
                vfxPrefab = FindTileVFXPrefab(TileEffect.Explosion);
            }
			break;
			
        case TileEffect.Spawned:
            vfxPrefab = FindTileVFXPrefab(TileEffect.Spawned, tile.mTileType, group: tile.mVFXGroupFilter);
            break;
			
        case TileEffect.Despawned:
            vfxPrefab = FindTileVFXPrefab(TileEffect.Despawned, tile.mTileType, group: tile.mVFXGroupFilter);
            break;
			
		// Any other effect searches the general array by effect alone.
		default: 
			vfxPrefab = FindTileVFXPrefab(effectDesired);
			break;
		}
		
		return SpawnTileVFX(tile, vfxPrefab, rotation);
	}
	
	/// <summary>
	/// effectType decides which array is searched by name. The default 0 is UNCLASSIFIED and means
	/// the general array. An unknown name returns null.
	/// </summary>
	public ParticleSystem AttachVFXByName(Tile tile, string name, TileEffect effectType = 0)
	{
		var vfxPrefab = FindTileVFXPrefab(name, effectType);
		if (vfxPrefab != null)
		{
			return (AttachVFX(tile, vfxPrefab));
		}
		
		return (vfxPrefab);
	}
	
	/// <summary>
	/// Works like the actor version and also skips null entries.
	/// </summary>
	public void DetachAllVFX(Tile tile)
	{
		int i = maVFXInstTile.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstTile[i];
			
			if (vfx != null)
			{
				if (vfx.transform.parent == tile.transform)
				{
					UnparentVFX(vfx);
					
					if (vfx.loop)
					{
						vfx.Clear(true);
						vfx.Stop(true);
					}
				}
			}
			
			i = maVFXInstTile.NextItemIndex(i);
		}
	}
	
    /// <summary>
    /// Returns the prefab itself, not an instance, and spawns nothing.
    /// </summary>
    public ParticleSystem GetComboLineBombVFX()
    {
        ParticleSystem ps;
        ps = FindTileVFXPrefab(TileEffect.Explosion, Tile.Type.ComboLineBomb);
        return (ps);
    }
	/// <summary>
	/// Does nothing when no line-bomb explosion prefab is set up.
	/// </summary>
	public void AttachComboLineBombVFX(Tile tile, Tile.MotionType motion)
	{
        ParticleSystem vfxPrefab;
        vfxPrefab = FindTileVFXPrefab(TileEffect.Explosion, Tile.Type.ComboLineBomb);
        if (vfxPrefab != null)
            AttachVFX(tile, vfxPrefab, motion);
	}
    public void AttachComboCrossBombVFX(Tile tile)
    {
        ParticleSystem vfxPrefab;
        vfxPrefab = FindTileVFXPrefab(TileEffect.Explosion, Tile.Type.ComboCrossBomb);
        if (vfxPrefab != null)
            AttachVFX(tile, vfxPrefab, Tile.MotionType.Unspecified);
    }
	
	/// <summary>
	/// Every event, handled or not, returns false.
	/// </summary>
	public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{
		switch (eventID)
		{
		case LbEventID.CtrlGotoInitPlay:
		case LbEventID.CtrlRestartPlay:
		case LbEventID.ZoneTransition:
            DespawnAllVFX();	// clear any residue vfx when a new board is loaded or reset
			break;
		}      
		
		return (false);
	}

	/// <summary>
	/// Subscribes only to the three events that NotifyEvent handles.
	/// </summary>
	void Start()
	{
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlGotoInitPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlRestartPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ZoneTransition);
	}
	
	// Update is called once per frame
	void Update()
	{
		// An instance that has stopped playing, including one stopped by DetachAllVFX, is returned
		// to its pool and removed from its tracking array.
		int i = maVFXInstActor.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstActor[i];
			if (vfx != null)
			{
				if (!vfx.isPlaying)
				{
					DespawnActorVFX(vfx);
					maVFXInstActor.RemoveItem(vfx);
				}
			}
			i = maVFXInstActor.NextItemIndex(i);
		}
		
		i = maVFXInstTile.FirstItemIndex();
		while (i > -1)
		{
			var vfx = maVFXInstTile[i];
			if (vfx != null)
			{
				if (!vfx.isPlaying)
				{
					DespawnTileVFX(vfx);
					maVFXInstTile.RemoveItem(vfx);
				}
			}
			i = maVFXInstTile.NextItemIndex(i);
		}
	}
	
	/// <summary>
	/// For each prefab not yet pooled, creates one prefab pool without an instance limit. Its
	/// preload is the largest PoolCount among this entry and later entries using the same prefab.
	/// For example, entries A(5), B(3), A(8) preload A with 8 and B with 3. When the second A is
	/// reached, GetPrefabPool finds its pool and it is skipped.
	/// </summary>
	protected void SetupActorVfxPrefabPoolFromList(ActorVFXDesc[] vfxList)
	{
		for (int i = 0; i < vfxList.Length; ++i)
		{
			if (vfxList[i] != null)
			{
				if (vfxList[i].VfxPrefab != null)
				{
					PrefabPool prefabPool = PoolManager.Pools["ActorVFXPool"].GetPrefabPool(vfxList[i].VfxPrefab.transform);
					if (prefabPool == null)
					{						
						int maxPool = vfxList[i].PoolCount;
						for (int j = i + 1; j < vfxList.Length; j++)
						{
							if (vfxList[j] != null)
							{
								if (vfxList[j].VfxPrefab == vfxList[i].VfxPrefab)
								{
									maxPool = Mathf.Max(maxPool, vfxList[j].PoolCount);						
								}
							}
						}
						
						prefabPool = new PrefabPool(vfxList[i].VfxPrefab.transform);
						if (prefabPool != null)
						{
							prefabPool.preloadAmount = maxPool;
							prefabPool.limitInstances = false;
							
							PoolManager.Pools["ActorVFXPool"].CreatePrefabPool(prefabPool);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The first descriptor with the wanted effect whose actor type is UNTYPED or equals actor.type
	/// wins. So list order decides between a generic entry and a type-specific one.
	/// </summary>
	protected ParticleSystem FindActorVFXPrefab(Actor actor, ActorEffect effectDesired)
	{
		if (maVFXPrefabsActor == null)
			return null;

		ParticleSystem vfxPrefab = null;
		for (int i = 0; i < maVFXPrefabsActor.Length; ++i)
		{
			var actorVFX = maVFXPrefabsActor[i];
			if (actorVFX != null)
			{
				if (actorVFX.VfxType == effectDesired)
				{
					if ((actorVFX.ActorType != Actor.Type.UNTYPED) && (actorVFX.ActorType != actor.type))
						continue;
						
					vfxPrefab = actorVFX.VfxPrefab;
					break;
				}
			}
		}
			
		return (vfxPrefab);
	}
	
	protected ParticleSystem FindActorVFXPrefab(string vfxNameDesired)
	{
		if (maVFXPrefabsActor == null)
			return null;
		
		for (int i = 0; i < maVFXPrefabsActor.Length; ++i)
		{
			var actorVFX = maVFXPrefabsActor[i];
			if (actorVFX != null)
			{
				if (actorVFX.VfxPrefab.name == vfxNameDesired)
				{
					return (actorVFX.VfxPrefab);
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Spawns from ActorVFXPool at pos with the prefab's local rotation. The instance is tracked
	/// before playing so that Update can reclaim it later. If the spawned object has no
	/// ParticleSystem or cannot be tracked, it is despawned at once and null is returned.
	/// </summary>
	protected ParticleSystem SpawnActorVFX(Actor actor, Vector3 pos, ParticleSystem vfxPrefab, bool parentToActor = true)
	{
		if (vfxPrefab != null)
		{
			var vfxXform = PoolManager.Pools["ActorVFXPool"].Spawn(vfxPrefab.transform, pos, vfxPrefab.transform.localRotation);
			if (vfxXform != null)
			{
				if (vfxXform.GetComponent<ParticleSystem>() != null)
				{
					int index = maVFXInstActor.AddItem(vfxXform.GetComponent<ParticleSystem>());
					if (maVFXInstActor.IsValidItemIndex(index))
					{
						if (parentToActor)
						{
							ParentVFX(vfxPrefab, vfxXform.GetComponent<ParticleSystem>(), actor.transform);
						}
							
						// Rewinding to zero makes a reused pooled instance play from its
						// beginning.
						vfxXform.GetComponent<ParticleSystem>().time = 0.0f;
						vfxXform.GetComponent<ParticleSystem>().Play();
						
						return (vfxXform.GetComponent<ParticleSystem>());
					}
				}
				
				PoolManager.Pools["ActorVFXPool"].Despawn(vfxXform);
			}
		}
		
		return (null);
	}
	
	/// <summary>
	/// Clears and stops before unparenting and despawning. It does not remove the entry from
	/// maVFXInstActor; DespawnAllVFX and Update do that themselves.
	/// </summary>
	protected void DespawnActorVFX(ParticleSystem vfx)
	{
		if (vfx != null)
		{
			vfx.Clear();
			vfx.Stop();
			
			UnparentVFX(vfx);
			PoolManager.Pools["ActorVFXPool"].Despawn(vfx.transform);
		}
	}
	
	/// <summary>
	/// Same grouping and preload rule as the actor setup, applied to TileVFXPool.
	/// </summary>
	protected void SetupTileVfxPrefabPoolFromList(TileVFXDesc[] vfxList)
	{	
		for (int i = 0; i < vfxList.Length; ++i)
		{
			if (vfxList[i] != null)
			{
				if (vfxList[i].VfxPrefab != null)
				{
					PrefabPool prefabPool = PoolManager.Pools["TileVFXPool"].GetPrefabPool(vfxList[i].VfxPrefab.transform);
					if (prefabPool == null)
					{						
						int maxPool = vfxList[i].PoolCount;
						for (int j = i + 1; j < vfxList.Length; j++)
						{
							if (vfxList[j] != null)
							{
								if (vfxList[j].VfxPrefab == vfxList[i].VfxPrefab)
								{
									maxPool = Mathf.Max(maxPool, vfxList[j].PoolCount);						
								}
							}
						}
						
						prefabPool = new PrefabPool(vfxList[i].VfxPrefab.transform);
						if (prefabPool != null)
						{
							prefabPool.preloadAmount = maxPool;
							prefabPool.limitInstances = false;
							
							PoolManager.Pools["TileVFXPool"].CreatePrefabPool(prefabPool);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A descriptor's group and tile type must equal the request whenever the descriptor sets them.
	/// Its match type must be equal whenever either side sets one. So a request with a match type
	/// skips entries without one, and a request without one skips entries that have one. The first
	/// descriptor passing every filter is returned.
	/// </summary>
	protected ParticleSystem FindTileVFXPrefab(TileEffect effectDesired, Tile.Type tileTypeDesired = Tile.Type.UNTYPED,
		Tile.MatchType matchTypeDesired = Tile.MatchType.UNCLASSIFIED, GroupFilter group = GroupFilter.UNCLASSIFIED)
	{
		ParticleSystem vfxPrefab = null;

        TileVFXDesc[] vfxArray = null;

        switch (effectDesired)
        {
        case TileEffect.Matched:
            vfxArray = maVFXPrefabsTileMatch;
            break;
			
		case TileEffect.Explosion:
            vfxArray = maVFXPrefabsTileExplosion;
            break;
			
		case TileEffect.ExplosionEnemy:
			vfxArray = maVFXPrefabsTileExplosion;
			break;

        case TileEffect.Spawned:
			vfxArray = maVFXPrefabsTileSpawn;
            break;
			
        case TileEffect.Despawned:
			vfxArray = maVFXPrefabsTileSpawn;
			break;
			
		default:
			vfxArray = maVFXPrefabsTile;
            break;
        }
        
        if (vfxArray != null)
        {
            for (int i = 0; i < vfxArray.Length; ++i)
            {
                var tileVFX = vfxArray[i];
                if ((tileVFX != null) && (tileVFX.VfxPrefab != null))
                {
                    if (tileVFX.VfxType == effectDesired)
                    {
                        if ((tileVFX.VfxGroupFilter != GroupFilter.UNCLASSIFIED) && (tileVFX.VfxGroupFilter != group))
                            continue;
                        
                        if ((tileVFX.TileType != Tile.Type.UNTYPED) && (tileVFX.TileType != tileTypeDesired))
                            continue;
                        
                        if (((tileVFX.MatchType != Tile.MatchType.UNCLASSIFIED) || (matchTypeDesired != Tile.MatchType.UNCLASSIFIED))
                        &&	(matchTypeDesired != tileVFX.MatchType))
                            continue;
                        
                        vfxPrefab = tileVFX.VfxPrefab;
                        break;
                    }
                }
            }
        }
        
		return (vfxPrefab);
	}
	
	/// <summary>
	/// Searches by prefab object name in the same array that FindTileVFXPrefab would use for
	/// effectType, and returns the first hit.
	/// </summary>
	protected ParticleSystem FindTileVFXPrefab(string vfxNameDesired, TileEffect effectType = TileEffect.UNCLASSIFIED)
	{
		if (effectType == TileEffect.Matched)
		{
			if (maVFXPrefabsTileMatch != null)
			{
				for (int i = 0; i < maVFXPrefabsTileMatch.Length; ++i)
				{
					var tileVFX = maVFXPrefabsTileMatch[i];
					if ((tileVFX != null) && (tileVFX.VfxPrefab != null))
					{
						if (tileVFX.VfxPrefab.name == vfxNameDesired)
						{
							return (tileVFX.VfxPrefab);
						}
					}
				}
			}
		}
		
		else if (effectType == TileEffect.Explosion
			||	 effectType == TileEffect.ExplosionEnemy) 
		{
			if (maVFXPrefabsTileExplosion != null)
			{
				for (int i = 0; i < maVFXPrefabsTileExplosion.Length; ++i)
				{
					var tileVFX = maVFXPrefabsTileExplosion[i];
					if ((tileVFX != null) && (tileVFX.VfxPrefab != null))
					{
						if (tileVFX.VfxPrefab.name == vfxNameDesired)
						{
							return (tileVFX.VfxPrefab);
						}
					}
				}
			}
		}
		
		else if (effectType == TileEffect.Spawned
			||   effectType == TileEffect.Despawned) 
		{
			if (maVFXPrefabsTileSpawn != null)
			{
				for (int i = 0; i < maVFXPrefabsTileSpawn.Length; ++i)
				{
					var tileVFX = maVFXPrefabsTileSpawn[i];
					if ((tileVFX != null) && (tileVFX.VfxPrefab != null))
					{
						if (tileVFX.VfxPrefab.name == vfxNameDesired)
						{
							return (tileVFX.VfxPrefab);
						}
					}
				}
			}
		}
		
		else {
			if (maVFXPrefabsTile != null)
			{
				for (int i = 0; i < maVFXPrefabsTile.Length; ++i)
				{
					var tileVFX = maVFXPrefabsTile[i];
					if ((tileVFX != null) && (tileVFX.VfxPrefab != null))
					{
						if (tileVFX.VfxPrefab.name == vfxNameDesired)
						{
							return (tileVFX.VfxPrefab);
						}
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Spawns at the origin with the given rotation and always parents to the tile. On failure it
	/// despawns and returns null, just like the actor version.
	/// </summary>
	protected ParticleSystem SpawnTileVFX(Tile tile, ParticleSystem vfxPrefab, Quaternion rotation)
	{
		if ((tile != null) && (vfxPrefab != null))
		{
			var vfxXform = PoolManager.Pools["TileVFXPool"].Spawn(vfxPrefab.transform, Vector3.zero, rotation);
			if (vfxXform != null)
			{
				if (vfxXform.GetComponent<ParticleSystem>() != null)
				{
					int index = maVFXInstTile.AddItem(vfxXform.GetComponent<ParticleSystem>());
					if (maVFXInstTile.IsValidItemIndex(index))
					{
						ParentVFX(vfxPrefab, vfxXform.GetComponent<ParticleSystem>(), tile.transform);
						
						vfxXform.GetComponent<ParticleSystem>().time = 0.0f;
						vfxXform.GetComponent<ParticleSystem>().Play();
						
						return (vfxXform.GetComponent<ParticleSystem>());
					}
				}
				
				PoolManager.Pools["TileVFXPool"].Despawn(vfxXform);
			}
		}
		
		return (null);
	}

	protected void DespawnTileVFX(ParticleSystem vfx)
	{
		if (vfx != null)
		{
			vfx.Clear();
			vfx.Stop();
			
			UnparentVFX(vfx);
			PoolManager.Pools["TileVFXPool"].Despawn(vfx.transform);
		}
	}
	
	/// <summary>
	/// Parents the instance and snaps it to the parent's position. It then sets the local offset to
	/// the prefab's localPosition passed through the parent's InverseTransformDirection, which
	/// applies the parent's rotation but not its scale. Finally it copies the prefab's local scale.
	/// </summary>
	protected void ParentVFX(ParticleSystem vfxPrefab, ParticleSystem vfx, Transform parent)
	{
		vfx.transform.parent = parent.transform;
        vfx.transform.position = parent.transform.position;
		vfx.transform.localPosition = parent.transform.InverseTransformDirection(vfxPrefab.transform.localPosition);
		vfx.transform.localScale = vfxPrefab.transform.localScale;
	}
	
	/// <summary>
	/// Unparented effects are placed under the board panel from UIController, not at the scene
	/// root.
	/// </summary>
	protected void UnparentVFX(ParticleSystem vfx)
	{
		vfx.transform.parent = MonoSingleton<UIController>.Instance.BoardPanel.transform;
	}
}
