// The player tools and the tutorial as the inspector holds them: each tool's prefab in the board's tool set (its
// HeroAbility with sprite, charge rule and portrait sequence), the HUD's tool buttons, the tutorial's machine and
// the tutorial popup's highlights. Placeholder art names only.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// Tools bought and spent one charge a use (the whip, charged by matches, is the level side's).
	static readonly Type[] msConsumableTools =
	{
		typeof(PlayerToolLaser), typeof(PlayerToolMine), typeof(PlayerToolShotgun), typeof(PlayerToolSniper),
		typeof(PlayerToolFreezeEnemies), typeof(PlayerToolFreezeMatches), typeof(PlayerToolMonkeyStorm), typeof(PlayerToolReshuffle),
		typeof(PlayerToolSpringBoard), typeof(PlayerToolSupplyDrop), typeof(PlayerToolTeleport), typeof(PlayerToolBarricade),
		typeof(PlayerToolDestroyAllEnemies), typeof(PlayerToolDestroyTiles), typeof(PlayerToolDigBot), typeof(PlayerToolDropAnvil),
	};

	// Freezes hold for this many of the player's turns (or seconds on a timed level).
	public const int FreezeTurns = 3;

	static partial void SetUpToolsAndTutorial(BoardManager board, GameTutorial tutorial)
	{
		PlayerToolSet set = board.maActorToolSet[0];
		UIAtlas atlas = EngineLoop.MakePrefab("ToolAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
		ToolPortraitWidget portrait = Portrait("ToolPortrait");
		foreach (Type type in msConsumableTools)
		{
			HeroAbility tool = EngineLoop.MakePrefab("Tool_" + type.Name.Replace("PlayerTool", ""), go =>
			{
				var ability = (HeroAbility)go.AddComponent(type);
				ability.atlasPrefab = atlas;
				ability.spriteNameEnabled = "tool_" + ability.GetToolType().ToString().ToLowerInvariant();
				ability.mActivateType = HeroAbility.ActivationType.Consumable;
				ability.pointTotalToActivate = 1;
				ability.mCostsATurnToUse = true;
				ability.mEquipType = HeroAbility.EquipType.Never;
				if (ability is PlayerToolReshuffle || ability is PlayerToolMonkeyStorm) ability.widgetPrefabPortrait = portrait;
			}).GetComponent<HeroAbility>();
			if (tool is PlayerToolFreezeEnemies freezeEnemies) { freezeEnemies.TurnBasedHoldTimer = FreezeTurns; freezeEnemies.RealTimeHoldTimer = 10f; }
			if (tool is PlayerToolFreezeMatches freezeMatches) { freezeMatches.TurnBasedHoldTimer = FreezeTurns; freezeMatches.RealTimeHoldTimer = 10f; }
			set.actorToolPrefab[(int)tool.GetToolType()] = tool;
		}

		// the continue offer's ability plays one portrait for extra moves and another (and an effect) for the hero's revival
		foreach (ActorHero hero in board.maHeroSet[0].heroPrefab)
		{
			if (hero == null) continue;
			HeroAbilityContinuePlay cont = hero.GetComponent<HeroAbilityContinuePlay>();
			if (cont != null)
			{
				cont.portraitPrefabContFromRetreat = Portrait("Portrait_ContinueFromRetreat");
				cont.portraitPrefabContWithExtraMoves = Portrait("Portrait_ContinueWithExtraMoves");
				cont.vfxPrefabContFromRetreat = EngineLoop.MakePrefab("Vfx_MonsterBeGone", go => go.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
				cont.vfxPrefabContWithExtraMoves = EngineLoop.MakePrefab("Vfx_BuyMoves", go => go.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
			}
		}

		// the props the placing tools put on the board (slots past the level and zone set-ups' props)
		TileSet tiles = board.maGameTileSet[0];
		Entry(tiles, TileSet.ID.Prop40, "prop_mine", Tile.Type.PropMine);
		Entry(tiles, TileSet.ID.Prop41, "prop_barricade_1", Tile.Type.PropBarrier_1);
		Entry(tiles, TileSet.ID.Prop42, "prop_barricade_2", Tile.Type.PropBarrier_2);

		// The tutorial's machine sits on the tutorial's own object (it is switched off between tutorials); its
		// states go from one to the next by name, so the table holds the initial state only.
		tutorial = tutorial ?? board.transform.parent.GetComponentInChildren<GameTutorial>(true);
		if (tutorial.GetComponent<GameControl>() != null)
			throw new InvalidOperationException("GameTutorial needs an object of its own: it switches its machine's object off");
		LbStateMachine machine = tutorial.GetComponent<LbStateMachine>() ?? tutorial.gameObject.AddComponent<LbStateMachine>();
		machine.mInitialState = "TutStateInactive";
	}

	// The sequence shown before a tool or the continue offer acts: one second of a portrait.
	static ToolPortraitWidget Portrait(string name)
	{
		return EngineLoop.MakePrefab(name, go =>
		{
			go.AddComponent<ToolPortraitWidget>();
			Child(go, "Portrait").AddComponent<Animation>().clip = new AnimationClip { name = name, length = 1f };
		}).GetComponent<ToolPortraitWidget>();
	}

	static void Entry(TileSet set, TileSet.ID id, string sprite, Tile.Type type)
	{
		set.tileAtlasName[(int)id] = sprite;
		set.tileTypeHashcode[(int)id] = type.ToString().GetHashCode();
		set.tileClass[(int)id] = Tile.MatchType.Matches_NONE;
	}

	// The HUD's tool buttons take clicks on their collider; the tutorial popup holds a highlight for each
	// TutorialStepDesc.HighlightTypes and a dimmer.
	static partial void SetUpToolPrefabs(Dictionary<Type, GameObject> prefabs)
	{
		foreach (ToolButtonWidget button in prefabs[typeof(InGameHud)].GetComponentsInChildren<ToolButtonWidget>(true))
			if (button.GetComponent<Collider>() == null) button.gameObject.AddComponent<BoxCollider>();
		GameObject popup = prefabs[typeof(TutorialPopup)];
		var highlights = new List<GameObject>();
		foreach (string name in Enum.GetNames(typeof(Game.TutorialStepDesc.HighlightTypes)))
			highlights.Add(EngineLoop.MakePrefab("Highlight_" + name, go => go.AddComponent<MeshRenderer>().sharedMaterial = new Material()));
		Set(popup.GetComponent<TutorialPopup>(), "_tutorialHighlightPrefabs", highlights);
		GameObject dimmer = Path(popup, "Black");
		(dimmer.GetComponent<MeshRenderer>() ?? dimmer.AddComponent<MeshRenderer>()).sharedMaterial = new Material();
	}
}
