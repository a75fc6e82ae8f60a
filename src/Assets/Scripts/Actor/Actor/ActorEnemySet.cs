/*
 * Holds the inspector-set table of enemy types, where each index gives a prefab, a sprite name, a
 * match type and a behavior, and turns that table into pooled Actor instances. InitForLevel must
 * run after the "Actors" spawn pool exists. It registers one prefab pool per distinct prefab, and
 * SpawnInstance, DespawnInstance and DespawnAll then all go through that same pool. Each spawned
 * enemy is stamped with its set ID, match type and behavior by ChangeEnemyToType, which also gives
 * it a sprite when it has no model. The int-index overrides bounds-check against ID.COUNT for
 * listings, and InitShuffleBagEnemyTypes builds weighted spawn odds from the types in use.
 */
using System;
using PathologicalGames;
using UnityEngine;
using Collections = System.Collections;

[AddComponentMenu("GamePlay Systems/TBDEngine/Actors/Enemy Set")]
public class EnemySet : GameCollection
{
	// ---- VARS -----------------------------------
    public	static	ID	EnemySetFirst = ID.Enemy01;
    public	static	ID	EnemySetLast = ID.Enemy32;

    public UIAtlas		zombieAtlasPrefab;
	/// <summary>
	/// These per-type arrays are parallel, indexed by (int)ID and sized ID.COUNT, so entry e of
	/// each array describes the same enemy type.
	/// </summary>
	public Actor[]		enemyPrefab = new Actor[ (int)ID.COUNT ];
    public string[]     zombieSpriteName = new string[ (int)ID.COUNT ];
	public Tile.MatchType[]	zombieMatchType = new Tile.MatchType[ (int)ID.COUNT ];
	public ActorEnemy.EnemyBehavior[]	zombieType = new ActorEnemy.EnemyBehavior[ (int)ID.COUNT ];

	// reusable references
	[NonSerialized]
    public LbManagedArray<Actor> maPrefabsFound = new LbManagedArray<Actor>(10, false);

    [NonSerialized]
    public static string[] msEnemySetIDNameList = System.Enum.GetNames(typeof(ID));

    [NonSerialized]
    public static LbSymbolTable<ID> msSymTblEnemySetID = new LbSymbolTable<ID>();
	
	
	public enum ID
	{
		Enemy01, Enemy02, Enemy03, Enemy04, Enemy05, Enemy06, Enemy07, Enemy08, Enemy09, Enemy10,
		Enemy11, Enemy12, Enemy13, Enemy14, Enemy15, Enemy16, Enemy17, Enemy18, Enemy19, Enemy20,
		Enemy21, Enemy22, Enemy23, Enemy24, Enemy25, Enemy26, Enemy27, Enemy28, Enemy29, Enemy30,
		Enemy31, Enemy32,
	    /// <summary>
	    /// COUNT is both the number of real IDs and the array length, and INVALID lies outside
	    /// every array.
	    /// </summary>
	    COUNT,
	    INVALID = int.MaxValue,
	};

    // ---- METHODS ----
    public override void InitForLevel()
    {
        //prefab pools can only be added once the Actors pool exists
        if ( ! PoolManager.Pools.ContainsKey("Actors") )
        {
            // If the pool does not exist yet, nothing is registered, so prefab pools appear only
            // on a call made after "Actors" is created.
            return;
        }
        
        
        Actor aPrefab = null;
        
        // maPrefabsFound is a reused scratch list, and clearing it keeps prefabs from an earlier
        // call out of this pass.
        maPrefabsFound.RemoveAllItems();
        
        for (int e = 0; e < (int)ID.COUNT; e++)
        {
            aPrefab = enemyPrefab[ e ];
            // Duplicates are skipped, so if Enemy01 and Enemy05 share one prefab, only one prefab
            // pool is created for it.
            if ( aPrefab != null && ! maPrefabsFound.FindItem(aPrefab) )
            {
                maPrefabsFound.AddItem(aPrefab);
            }
        }
        
        aPrefab = maPrefabsFound.FirstItem();
        while ( aPrefab != null )
        {
            PrefabPool prefabPool = new PrefabPool( aPrefab.transform );
            
            if ( prefabPool != null )
            {
                // Each prefab preloads 10 instances, despawned instances above 15 are culled after
                // a delay of 5 at up to 5 per pass, and there is no instance cap.
                prefabPool.preloadAmount = 10;
                
                prefabPool.cullDespawned = true;
                prefabPool.cullAbove = 15;
                prefabPool.cullDelay = 5;
                prefabPool.cullMaxPerPass = 5;
                
                prefabPool.limitInstances = false;
                prefabPool.limitAmount = 0;
                
                PoolManager.Pools[ "Actors" ].CreatePrefabPool(prefabPool);
            }
            
            aPrefab = maPrefabsFound.NextItem();
        }
    }


    public ActorEnemy SpawnInstance(EnemySet.ID enemySetID, Vector3 position = default(Vector3))
    {
        Actor actorPrefab = null;
        ActorEnemy spawnedEnemey = null;
        Transform spawnedTransform = null;

        // The ID indexes the array directly, so it must be below COUNT, because INVALID would
        // throw.
        actorPrefab = this.enemyPrefab[ (int)enemySetID ];
        
        if ( actorPrefab != null )
        {
            SpawnPool actorPool = PoolManager.Pools[ "Actors" ];
            spawnedTransform = actorPool.Spawn(actorPrefab.transform, position, Quaternion.identity);
        }
        
        if (spawnedTransform != null)
        {
            // Scale is reset on every spawn, so a reused pooled instance always starts at unit
            // scale.
            spawnedTransform.localScale = Vector3.one;
            spawnedEnemey = spawnedTransform.GetComponent<ActorEnemy>();
            if (spawnedEnemey != null)
            {
                //use enemy settings from inspector by default
                if ( !this.ChangeEnemyToType(spawnedEnemey, enemySetID) )
                {
                    // If the type change reports failure, the instance goes back to the pool and
                    // the caller gets null.
                    this.DespawnInstance(spawnedEnemey);
                    return ( null );
                }
            }
        }
        
        return ( spawnedEnemey );
    }
    public void DespawnInstance(ActorEnemy enemy)
    {
        SpawnPool actorPool = PoolManager.Pools[ "Actors" ];
        actorPool.Despawn( enemy.transform );
    }
	public void DespawnAll()
	{
        SpawnPool actorPool = PoolManager.Pools[ "Actors" ];
		actorPool.DespawnAll();
	}
	
    public bool ChangeEnemyToType(ActorEnemy actor, EnemySet.ID enemySetID) 
    {
        // Match type and behavior come from the parallel arrays at the same index as the set ID.
        actor.mEnemySetID = enemySetID;
        
        actor.mActorMatchType = this.zombieMatchType[(int)enemySetID];
        actor.mEnemyBehavior = this.zombieType[(int)enemySetID];
		
		// Actors with a model keep it; only model-less actors get a sprite from the atlas, and
		// only when the sprite name resolves to non-null.
		if (actor.HasModel())
		{
		}
		else if ( GetSpriteName(enemySetID) != null)
        {
            actor.SetSpriteImage(this.zombieAtlasPrefab, GetSpriteName(enemySetID), Game.SpriteDepth.ActorDepth);
        }
        
        return ( true );
    }
    
    
	public Tile.MatchType GetMatchType(EnemySet.ID queryID)
	{
		// Only Enemy01 through Enemy32 index the array, so COUNT or INVALID yield UNCLASSIFIED
		// instead of an out-of-range access.
		if ( LbUtil.INRANGE((int)queryID, (int)EnemySet.ID.Enemy01, (int)EnemySet.ID.Enemy32) )
			return ( zombieMatchType[ (int)queryID ] );
		
		// else
		return ( Tile.MatchType.UNCLASSIFIED );
	}
	
	
	public string GetSpriteName(EnemySet.ID enemySetID)
	{
        // An empty name and the shared placeholder name both mean "no sprite" and come back as
        // null.
        if ( string.IsNullOrEmpty(this.zombieSpriteName[ (int)enemySetID ]) )
        {
            return ( null );
        }
        else if ( this.zombieSpriteName[ (int)enemySetID ] == GameCollection.msNullSpriteName )
        {
            return ( null );
        }
        
        return ( this.zombieSpriteName[ (int)enemySetID ] );
	}
	public override string GetSpriteName(int index)
	{
		// Range check on the int index keeps it within 0..COUNT-1 before it is cast to an ID.
		if ( LbUtil.INRANGE(index, 0, (int)ID.COUNT-1) )
		{
			EnemySet.ID id = (EnemySet.ID)index;
			return ( GetSpriteName(id) );
		}
		
		// else
		return ( null );
	}
	
    public override bool HasPrefab(int index) 
    {
        if ( LbUtil.INRANGE(index, 0, (int)ID.COUNT-1) )
        {
            return ( this.enemyPrefab[index] != null );
        }
        
        return ( false );
    }
	
	public override string IDToString(int index)
	{
    	if ( LbUtil.INRANGE(index, 0, (int)ID.COUNT-1) )
        {
        	EnemySet.ID id = (EnemySet.ID)index;
            return ( id.ToString() );
        }
        
        return ( null );
	}
	
	public override	string	GetInfoString(int index)
	{
	    if ( LbUtil.INRANGE(index, 0, (int)ID.COUNT-1) )
	    {
	        Actor actor = this.enemyPrefab[ index ];
	        string str = string.Format( "{0}\t{1}\tBehavior:  {2}",
	                                        (actor == null) ? "No prefab" : actor.gameObject.name,
	                                        this.zombieMatchType[index].ToString(),
	                                        (this.zombieType[index] == 0) ? "Normal" : this.zombieType[index].ToString() );
	        return ( str );
	    }
	    
	    return ( null );
	}

	public void InitShuffleBagEnemyTypes(ref LbRNGShuffleBag<EnemySet.ID> bagEnemyTypes)
	{
	    bagEnemyTypes.Clear();
	    
	    // With customised types, each in-use type's share of the summed level weights becomes a
	    // percentage; otherwise every in-use type gets an equal share of 100.
	    if ( MonoSingleton<LevelData>.Instance.mbCustomizeZombieTypes )
	    {
            int weightSum = 0;
            for (int e = 0; e < (int)ID.COUNT; e++)
            {
                if ( this.IsIndexInUse(e) )
                {
                    weightSum = weightSum + MonoSingleton<LevelData>.Instance.maZombieTypeWeight[e];
                }
            }
            
            // If every weight is 0, or no type is in use, the bag is left empty.
            if (weightSum > 0)
            {
                for (int e = 0; e < (int)ID.COUNT; e++)
                {
                    if ( this.IsIndexInUse(e) )
                    {
                        float weightedPercentage = ( (float)MonoSingleton<LevelData>.Instance.maZombieTypeWeight[e] / (float)weightSum );
                        // The cast truncates. For example, weights 1, 1 and 2 give a sum of 4 and
                        // bag weights 25, 25 and 50, while weights 1 and 2 give 33 and 66.
                        int intWeight = (int)( 100.0f * weightedPercentage );
                        bagEnemyTypes.Add( (EnemySet.ID)e, intWeight );
                    }
                }
            }
        }
        else
        {
            int totalNumEnemies = 0;
            for (int e = 0; e < (int)ID.COUNT; e++)
            {
                if ( this.IsIndexInUse(e) )
                {
                    totalNumEnemies++;
                }
            }
            
            if (totalNumEnemies > 0)
            {
                // Integer division: with 3 types in use, each gets 33, and with 0 types this line
                // is never reached.
                int weightPerType = 100 / totalNumEnemies;
                for (int e = 0; e < (int)ID.COUNT; e++)
                {
	                if ( this.IsIndexInUse(e) )
	                {
	                    bagEnemyTypes.Add((EnemySet.ID)e, weightPerType);
	                }
                }
            }
	    }
	}	
	
    public static string[] BuildSubStringList(EnemySet enemySet, EnemySet.ID indexFirst, EnemySet.ID indexLast)
    {
        // The count is inclusive of both ends, so Enemy01 to Enemy32 gives 32 entries.
        int listNumItems = 1 + (int)indexLast - (int)indexFirst;
        string[] subList = new string[ listNumItems ];
		
        for (int i = 0; i < listNumItems; i++)
        {
            if (enemySet.HasPrefab((int)indexFirst + i))
            {
                // The text before the first space of the prefab's ToString() is taken as its
                // display name.
                string[] split = enemySet.enemyPrefab[ (int)indexFirst + i ].ToString().Split(' ');
                // The label number counts from 1 at indexFirst, as in "Name (Enemy01)" for the
                // first entry.
                subList[i] = string.Format("{0} (Enemy{1:D2})", split[0], i + 1);
            }
            else
            {
				subList[i] = string.Format(" (Enemy{0:D2})", i + 1);
            }
        }
        
        return ( subList );
    }

	
    // ---- LIFECYCLE (Unity interface methods) ---- 
	void Start()
	{	
	}
	void Update()
	{	
	}
}
