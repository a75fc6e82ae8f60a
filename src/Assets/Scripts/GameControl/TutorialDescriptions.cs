/*
 * Holds the fixed table of tutorial scripts, where each TutorialDesc pairs a name and a flag with
 * an ordered list of TutorialStepDesc steps. The tutorial state machine walks the current
 * tutorial's steps in order and picks a state from each step's TutorialStep value. ShowMessage
 * steps show a popup, PointAtTileToMatch steps point at tiles and wait for a match, and the Wait
 * step types all share one waiting state. Object initializers add highlight shape, offset,
 * rotation and scale, and a results delay, on top of the constructor arguments.
 */
namespace Game
{
//===========================================================================    
public class Tutorials
    {
    /// <summary>
    /// Step order within an entry is the order in which the steps run, because each step state
    /// advances the tutorial by one when it finishes. HighlightPositionOffset is added to the start
    /// tile's position after that position has been made relative to the dialog. For example,
    /// (0,-58,0) puts the highlight 58 units below that point. An explicit ResultsDelayMs is
    /// returned by GetResultsDelayMs for the current step and feeds StartResultsDelay. For example,
    /// the value 2200 on the whip's PointAtToolTarget step gives a deadline 2.2 s after
    /// StartResultsDelay is first called.
    /// </summary>
    public TutorialDesc[] Descriptions =
        {
        new TutorialDesc("Tut_Basics", // This is the first zone in the outside zone
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_BASICS_0",0,0),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_BASICS_1",0,-158,3,2, 3,3, true, 1500)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0)},
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_BASICS_2",0,-158,4,3, 4,4, true, 1500)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0) },
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_BASICS_3",0,-260,6,6, 5,6, true, 1500)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(-58,0,0),
                  HighlightRotation = -90 },
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_BASICS_4",0,-260,4,7, 5,7, true, 1500)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3Across },
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_BASICS_5", 0, -260, 8,7, -1,-1, true, 0)),

        new TutorialDesc("Tut_AdvancedMatchingAlt",  // This is displayed when the player reaches the second level in outdoors
            true,
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_1",0,-158,5,1, 5,2, true, 1600)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match4,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0),
                  HighlightScale = new UnityEngine.Vector2(-1,1) },
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_2",0,-158,5,2, 5,3, true, 2400)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match2,
                  HighlightRotation = -90
                },
            // Second example is MOVING TILES (TXTID_TUT_ADVANCED_3)
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_3",0,-285,7,3, 8,3, true, 2400)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match4,
                  HighlightPositionOffset = new UnityEngine.Vector3(58,0,0),
                  HighlightRotation = 90},
            // Second example pt2 (now click again in new spot)
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_4",0,-285,8,4, 7,4, true, 2400)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match2,
                  HighlightRotation = 180},
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_5",0,200,1,6, 2,6, true, 2400)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match5t,
                  HighlightPositionOffset = new UnityEngine.Vector3(58,0,0)},
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ADVANCED_6",0,200,2,7, 3,7, true, 2800)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match2},
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_ADVANCED_WRAPUP_ALT",0,0)), 
 
        new TutorialDesc("Tut_Map", // This is displayed when the player returns from the first level
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_MAP_1",0,335)),

        new TutorialDesc("Tut_UseWhip",
            false,
            new TutorialStepDesc( TutorialStep.GrantPlayerTool, "TXTID_TUT_WHIP_1",0,0,ToolType.Melee),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_WHIP_2",0,0,7,7, 7,8, true, 1200)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0)},
            new TutorialStepDesc(TutorialStep.GrantPlayerToolCharge, null, 0, -180, ToolType.Melee),
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_WHIP_3", 0, -180, 5,5, -1,-1, true, 1100)
                { HighlightScale = new UnityEngine.Vector2(.5f,.5f) },
            new TutorialStepDesc( TutorialStep.PointAtToolButton, "TXTID_TUT_WHIP_4",0,-180,ToolType.Melee),
            new TutorialStepDesc( TutorialStep.PointAtToolTarget, "TXTID_TUT_WHIP_5",0,-180)
                { ResultsDelayMs = 2200 }, // Dig 2 holes
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_WHIP_6",0,-180)),

        new TutorialDesc("Tut_UseDigBot",
            false,
            new TutorialStepDesc( TutorialStep.GrantPlayerTool, "TXTID_TUT_DIGBOT_1",0,0, ToolType.DigBot),
            new TutorialStepDesc( TutorialStep.PointAtToolButton, "TXTID_TUT_DIGBOT_2",0,-140,ToolType.DigBot),
            new TutorialStepDesc( TutorialStep.PointAtToolTarget, "TXTID_TUT_DIGBOT_3",0,-200), 
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DIGBOT_4",0,0)),

        new TutorialDesc("Tut_UseDrBombington",
            false,
            new TutorialStepDesc( TutorialStep.GrantPlayerTool, "TXTID_TUT_DESTROYTILES3X3_1",0,0,ToolType.DestroyTiles3x3),
            new TutorialStepDesc( TutorialStep.PointAtToolButton, "TXTID_TUT_DESTROYTILES3X3_2",0,-180,ToolType.DestroyTiles3x3),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DESTROYTILES3X3_3",0,0)
            ),
        
        new TutorialDesc("Tut_UseMonkeyStorm",
            false,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_MONKEY_1",0,0),
            new TutorialStepDesc( TutorialStep.GrantPlayerTool, "TXTID_TUT_MONKEY_2",0,0,ToolType.MonkeyStorm),
            new TutorialStepDesc( TutorialStep.PointAtToolButton, "TXTID_TUT_MONKEY_3",0,-180,ToolType.MonkeyStorm)),

        new TutorialDesc("Tut_MonsterSpawners",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_MONSTER_SPAWNERS", 0, 100, 8,7, -1,-1, false, 0)),

        new TutorialDesc("Tut_UseReshuffle", // This is when the player gets a reshuffle for the first time
            false,
            new TutorialStepDesc( TutorialStep.GrantPlayerTool, "TXTID_TUT_RESHUFFLE_1",0,0, ToolType.Reshuffle),
            new TutorialStepDesc( TutorialStep.PointAtToolButton, "TXTID_TUT_RESHUFFLE_2",0,0, ToolType.Reshuffle)),

        new TutorialDesc("Tut_FreeBux", // This tutorial is only activated once
            true,
            new TutorialStepDesc( TutorialStep.GrantBux, "TXTID_TUT_FREECURRENCY_1",0,335),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_FREECURRENCY_2",0,335),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_GOODLUCK",0,335)),

        new TutorialDesc("Tut_SecretRoom",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SECRETROOM_1",0,200,2,5, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.WaitForTileReachable, null,0,200,2,5, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_SECRETROOM_2",0,200,2,5, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.WaitForZoneTransition),
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_SECRETROOM_3",0,200,3,3, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SECRETROOM_4",0,200)),

        new TutorialDesc("Tut_ScrollingLevels",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SCROLLINGLEVEL_1",0,50,5,9, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.WaitForTileReachable, null, 0, 50, 5,9, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_SCROLLINGLEVEL_2",0,50,5,9, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.WaitForZoneScrolling),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SCROLLINGLEVEL_3",0,150,5,7, -1,-1, false, 0)),

        new TutorialDesc("Tut_StatueCollection", // level 3
            true,
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch,  "TXTID_TUT_STATUES_1",0,-60,7,2, 7,3, true, 1200)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0) },
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_STATUES_2",0,-60)),
      
        // Level 5 Tier 2
        new TutorialDesc("Tut_Chains", // level 5
            true,
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch,  "TXTID_TUT_CHAINS_1",0,-85,6,3, 5,3, true, 0)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(-58,0,0) ,
                  HighlightRotation = -90 },
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_CHAINS_2",0,-85)),

        new TutorialDesc( "Tut_Barricades",// level 7
            true,
            // Dont point them at actual barricade tile - if they mistakenly match it
            // we want there to be no latched or jammed tutorial
            new TutorialStepDesc(TutorialStep.ShowMessage, "TXTID_TUT_BARRICADE_1",0,-70,5,3, -1,-1, false, 0),
            new TutorialStepDesc(TutorialStep.PointAtTileToMatch, "TXTID_TUT_BARRICADE_2",0,-70,5,1, 5,2, true, 0)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0) }
            ),

        new TutorialDesc("Tut_DamageEnemiesAdjacent",// level 8
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_ENEMY_ADJACENT_1",0,200,4,6, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_ENEMY_ADJACENT_2",0,200,4,4, 4,5, true, 0)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0) },
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_ENEMY_ADJACENT_3",0,200)   ),

        new TutorialDesc("Tut_DropTileDefense", // Tutorial when the defense zone starts in level 10
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DROP_TILE_DEFENSE_1",0,100,3,7, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DROP_TILE_DEFENSE_2",0,-100,3,1, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_DROP_TILE_DEFENSE_3",0,100,4,5, 3,5, true, 0)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(-58,0,0),
                  HighlightRotation = -90 },
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DROP_TILE_DEFENSE_4",0,0)),

        new TutorialDesc("Tut_HiddenBonusTreasure",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_HIDDEN_TREASURE_1",0,0)),
       
        new TutorialDesc("Tut_DropTreasure",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DROP_TREASURE_1",0,0,2,1, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch, "TXTID_TUT_DROP_TREASURE_2",0,-200,1,5, 2,5, true, 0)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(58,0,0) ,
                  HighlightRotation = 90 },
            new TutorialStepDesc( TutorialStep.MoveToGridPos, "TXTID_TUT_DROP_TREASURE_3",0,0, 2,9, -1,-1, true, 0),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_DROP_TREASURE_4",0,0, 4,1, -1,-1, true, 0)),

        new TutorialDesc( "Tut_Crystals", // level 2 tier 6
            true,
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch,  "TXTID_TUT_CRYSTALS_1",0,-158,5,4, 5,5, true, 1500)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0)},
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_CRYSTALS_2",0,-158)
            ),

        new TutorialDesc( "Tut_Crystals_Tougher", // level 39 / 44? tier 6
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_CRYSTALS_TOUGHER_1",0,0,7,2, -1,-1, true, 0)
            ),

        new TutorialDesc("Tut_Scarabs", // Appears at level 21? dancing scarab enemy
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SCARABS_1",0,-158,5,5, -1,-1, false, 0),
            new TutorialStepDesc( TutorialStep.PointAtTileToMatch,  "TXTID_TUT_SCARABS_1",0,-158,6,4, 6,5, true, 1000)
                { HighlightType = TutorialStepDesc.HighlightTypes.Match3,
                  HighlightPositionOffset = new UnityEngine.Vector3(0,-58,0) ,
                  HighlightScale = new UnityEngine.Vector2(-1,1)
                },
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_SCARABS_2",0,0)),
        
        new TutorialDesc("Tut_Epic_Treasure_20", 
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_20",0,0)),
        new TutorialDesc("Tut_Epic_Treasure_35",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_35",0,0)),
        new TutorialDesc("Tut_Epic_Treasure_50",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_50",0,0)),
        
        //level 65 changes
        new TutorialDesc("Tut_Epic_Treasure_65",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_65",0,0)),

        //level 80 changes
        new TutorialDesc("Tut_Epic_Treasure_80",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_80",0,0)),

        //level 95 changes
        new TutorialDesc("Tut_Epic_Treasure_95",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_95",0,0)),

        //level 110 changes
        new TutorialDesc("Tut_Epic_Treasure_110",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_110_1",0,0),
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_110_2",0,0))

        //level 125 changes
        ,
        new TutorialDesc("Tut_Epic_Treasure_125",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_125",0,0))

        //level 140 changes
        ,
        new TutorialDesc("Tut_Epic_Treasure_140",
            true,
            new TutorialStepDesc( TutorialStep.ShowMessage, "TXTID_TUT_EPIC_TREASURE_LEVEL_140",0,100,7,8, -1,-1, false, 0))

        };
    }
}
