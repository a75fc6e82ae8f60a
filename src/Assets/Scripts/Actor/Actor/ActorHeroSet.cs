/*
 * Mirrors the enemy set for hero types: each index holds a prefab and a sprite name. InitForLevel
 * registers one prefab pool per distinct prefab in the "Actors" spawn pool, and SpawnInstance
 * draws from it and stamps the set ID and sprite onto the spawned hero. The lookups map a hero
 * type or avatar type back to the first matching set ID, falling back to Hero01.
 */
using System;
using System.Linq;
using UnityEngine;
using PathologicalGames;
using Collections = System.Collections;

[AddComponentMenu("GamePlay Systems/TBDEngine/Actors/Hero Set")]
public class HeroSet : GameCollection
{
	// ---- VARS --------------------------------------------------------------------------------
	public UIAtlas		survivorAtlasPrefab;
    /// <summary>
    /// Parallel with survivorSpriteName, and both are indexed by (int)ID and sized ID.COUNT.
    /// </summary>
    public Actor[]      heroPrefab = new Actor[ (int)ID.COUNT ];
	public string[]		survivorSpriteName = new string[ (int)ID.COUNT ];

	// reusable references
	[NonSerialized]
    public LbManagedArray<Actor> maPrefabsFound = new LbManagedArray<Actor>(8, false);

    [NonSerialized]
    public static string[] msHeroSetIDNameList = System.Enum.GetNames(typeof(ID));

    [NonSerialized]
    public static LbSymbolTable<ID> msSymTblHeroSetID = new LbSymbolTable<ID>();
	
    public enum ID
	{
		Hero01, Hero02, Hero03, Hero04, Hero05, Hero06, Hero07, Hero08,
	    COUNT,
	    INVALID = int.MaxValue,
	};
	
    // ---- METHODS ----
    public override void InitForLevel()
    {
        //prefab pools can only be added once the Actors pool exists
        if ( ! PoolManager.Pools.ContainsKey("Actors") )
        {
            return;
        }
        
        
        Actor aPrefab = null;
        
        maPrefabsFound.RemoveAllItems();
        
        for (int e = 0; e < (int)ID.COUNT; e++)
        {
            aPrefab = heroPrefab[e];
            // Duplicate prefabs across IDs share a single prefab pool.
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
                // Heroes use a smaller pool than enemies: 2 preloaded, despawned instances above 2
                // culled, and no instance cap.
                prefabPool.preloadAmount = 2;
                prefabPool.cullDespawned = true;
                prefabPool.cullAbove = 2;
                prefabPool.cullDelay = 5;
                prefabPool.cullMaxPerPass = 5;
                
                prefabPool.limitInstances = false;
                prefabPool.limitAmount = 0;
                
                PoolManager.Pools[ "Actors" ].CreatePrefabPool(prefabPool);
            }
            
            aPrefab = maPrefabsFound.NextItem();
        }
    }


    public ActorHero SpawnInstance(HeroSet.ID heroSetID, Vector3 position = default(Vector3))
    {
        Actor actorPrefab = null;
        ActorHero spawnedHero = null;
        Transform spawnedTransform = null;
        
        // The ID indexes the array directly and must be below COUNT.
        actorPrefab = this.heroPrefab[ (int)heroSetID ];

        if ( actorPrefab != null )
        {
            SpawnPool actorPool = PoolManager.Pools[ "Actors" ];
            spawnedTransform = actorPool.Spawn(actorPrefab.transform, position, Quaternion.identity);
        }

        if (spawnedTransform != null)
        {
            spawnedTransform.localScale = Vector3.one;
            spawnedHero = spawnedTransform.GetComponent<ActorHero>();
            if (spawnedHero != null)
            {
                //use hero settings from inspector by default
                ChangeHeroToType(spawnedHero, heroSetID);
            }
        }
        
        return ( spawnedHero );
    }
    public void DespawnInstance(ActorHero hero)
    {
        SpawnPool actorPool = PoolManager.Pools[ "Actors" ];	
        actorPool.Despawn( hero.transform );
    }
	public void DespawnAll()
	{
        SpawnPool actorPool = PoolManager.Pools[ "Actors" ];
		actorPool.DespawnAll();
	}
	
    /// <summary>
    /// Returns the index of the first prefab that is an ActorHero of the given type; when none
    /// matches, Hero01 comes back, which looks the same as a real match at index 0.
    /// </summary>
    public HeroSet.ID FindHeroSetIDForHeroType(ActorHero.HeroType heroType)
    {
        HeroSet.ID heroSetID = ID.Hero01;
        
        for (int i = 0; i < heroPrefab.Length; i++)
        {
            ActorHero prefabHero = (heroPrefab[i] as ActorHero);
            if (prefabHero != null && prefabHero.mHeroType == heroType)
            {
                return ( (ID)i );
            }
        }
        
        return ( heroSetID );
    }
    
    public HeroSet.ID FindHeroSetIDForAvatarType(LansaLix.FileSystem.PlayerData.AvatarType avatarType)
    {
        HeroSet.ID heroSetID = ID.Hero01;
        
        for (int i = 0; i < heroPrefab.Length; i++)
        {
            ActorHero prefabHero = (heroPrefab[i] as ActorHero);
            if (prefabHero != null)
            {
                // Only the Female and Male avatar types are matched; any other avatar type falls
                // through to Hero01.
                if (avatarType == LansaLix.FileSystem.PlayerData.AvatarType.Female && prefabHero.mHeroType == ActorHero.HeroType.Female)
                {
                    return ( (ID)i );
                }
                else if (avatarType == LansaLix.FileSystem.PlayerData.AvatarType.Male && prefabHero.mHeroType == ActorHero.HeroType.Male)
                {
                    return ( (ID)i );
                }
            }
        }

        return ( heroSetID );
    }    
    
    public bool ChangeHeroToType(ActorHero actor, HeroSet.ID heroSetID) 
    {
        actor.mHeroSetID = heroSetID;
		
		// Heroes with a model keep it, and a sprite is set only on model-less heroes with a
		// resolvable name.
		if (actor.HasModel())
		{
		}
		else if (GetSpriteName(heroSetID) != null)
        {
            actor.SetSpriteImage(this.survivorAtlasPrefab, GetSpriteName(heroSetID), Game.SpriteDepth.ActorDepth);
        }
        
        return ( true );
    }
    
    public string GetSpriteName(HeroSet.ID heroSetID)
    {
        // An empty name and the placeholder name both return null.
        if ( string.IsNullOrEmpty(this.survivorSpriteName[ (int)heroSetID ]) )
        {
            return ( null );
        }
        else if ( this.survivorSpriteName[ (int)heroSetID ] == GameCollection.msNullSpriteName )
        {
            return ( null );
        }
        return ( this.survivorSpriteName[ (int)heroSetID ] );
    }
    
    public static string[] BuildSubStringList(HeroSet survivorSet, HeroSet.ID indexFirst, HeroSet.ID indexLast)
    {
        int listNumItems = 1 + (int)indexLast - (int)indexFirst;
        string[] subList = new string[ listNumItems ];
        
        for(int i = 0; i < listNumItems; i++)
        {
            // Unlike the enemy version, raw sprite names are copied, so entries may be null, empty
            // or the placeholder name.
            subList[i] = survivorSet.survivorSpriteName[ (int)indexFirst + i ];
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
