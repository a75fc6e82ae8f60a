/*
 * Triggers a board reshuffle after the portrait sequence, anchored at the first visible column and
 * the middle visible row.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Reshuffle")]
public class PlayerToolReshuffle : HeroAbility {

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Reshuffle; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        // Passing false keeps the use open until OnPortraitSequenceFinish finishes it.
        base.OnUseButtonBegin(false);
        OnStatusWaitingForPortrait();
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("PlaneShuffle");
    }
    // ================================================================================================
    public override void OnPortraitSequenceFinish() {
        int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst();
        // This is the integer midpoint of the visible rows: with rows 2 to 9, row = 2 + 7 / 2 = 5.
        int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst() + (MonoSingleton<LevelData>.Instance.RowVisibleLast() - MonoSingleton<LevelData>.Instance.RowVisibleFirst()) / 2;

        // BoardReshuffle is broadcast with the anchor cell, and the use finishes right after the
        // broadcast.
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.BoardReshuffle, col, row);
        OnUseButtonFinish();
    }

    // ================================================================================================
    void Start() {
    }

    // ================================================================================================
    void Update() {
    }
}
