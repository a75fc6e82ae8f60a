/*
 * Holds a table of tool prefabs and looks one up by its tool type.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/PlayerToolSet")]
public class PlayerToolSet : GameCollection {

    /// <summary>
    /// There are nineteen slots by default, and GetPrefab skips any empty ones.
    /// </summary>
    public HeroAbility[] actorToolPrefab = new HeroAbility[19];

    // ================================================================================================
    public HeroAbility GetPrefab(Game.ToolType toolID) {
        // A tool type that fails the 0 to 18 range test returns null. Otherwise the first non-null
        // prefab whose GetToolType matches wins, and any duplicates after it are never reached.
        if (LbUtil.INRANGE((int)toolID, 0, 18)) {
            for (int i = 0; i < actorToolPrefab.Length; i++) {
                if (actorToolPrefab[i] != null && actorToolPrefab[i].GetToolType() == toolID) {
                    return actorToolPrefab[i];
                }
            }
        }
        return null;
    }


    // ================================================================================================
    void Start() {
    }
    // ================================================================================================
    void Update() {
    }
}
