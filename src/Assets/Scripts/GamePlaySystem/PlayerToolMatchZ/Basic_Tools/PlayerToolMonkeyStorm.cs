/*
 * Fires a timed barrage of invisible projectiles at randomly drawn occupied cells in the visible
 * area. Pressing use plays a start sound and waits for the portrait sequence. When that sequence
 * ends, the shot count and the timer reset, a looping sound starts and the tool goes InProgress.
 * Each time the timer expires, Update rebuilds the target bag and ends the tool when shots or
 * targets run out. Otherwise it fires one shot at a drawn cell that still holds a matchable tile.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/MonkeyStorm")]
public class PlayerToolMonkeyStorm : HeroAbility {

    public override string FacebookOpenGraphObjectId { get { return "YOUR_FACEBOOK_OPEN_GRAPH_OBJECT_ID"; } }

    protected int mCurrentShotCount;
    /// <summary>
    /// At 25 shots every 0.2 seconds, a full storm lasts at least five seconds, and missed draws
    /// stretch it further.
    /// </summary>
    protected int mMaxShotCount = 25;
    protected float mShotDelay = 0.2f;

    protected LbUtilTimer mTimer = new LbUtilTimer();
    private AudioSource mMonkeyLoopAudioSource;

    //-- Using a RNG bag here so entropy is criterion, for managing what a targetable entity is
    protected LbRNGShuffleBag<GridTile> mBagTileTargets = new LbRNGShuffleBag<GridTile>(LevelData.msMaxColumnsOnScreen * LevelData.msMaxRowsOnScreen);

    //-- Lifecycle --//

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.MonkeyStorm; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        // Passing false keeps the base class from finishing the use; the storm starts only from
        // OnPortraitSequenceFinish.
        base.OnUseButtonBegin(false);
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("MonkeyStart");
        OnStatusWaitingForPortrait();
    }
    // ================================================================================================
    public override void OnPortraitSequenceFinish() {
        mCurrentShotCount = mMaxShotCount;
        mTimer.ResetTimer();

        mMonkeyLoopAudioSource = MonoSingleton<AppConfig>.Instance.AudioSystem.Play("MonkeyLoop", true);
        OnStatusInProgress();
    }

    //-- Events received --//

    // ================================================================================================
    protected override void OnUseButtonFinish() {
        // OnPortraitSequenceFinish sets the loop source and also puts the tool InProgress, the
        // only state in which Update calls this method.
        mMonkeyLoopAudioSource.Stop();
        base.OnUseButtonFinish();
    }

    //-- Mono Behaviour --//////////////////////////////////////////////////////////////////////

    // ================================================================================================
    void Start() {
    }

    // ================================================================================================
    void Update() {
        if (IsStatus(Status.InProgress) && mTimer.IsTimerExpired()) {
            // The delay is set before any branch runs, so after each fired shot the next tick
            // waits for mShotDelay.
            mTimer.SetExpireDuration(mShotDelay);

            // Targets are rebuilt on every tick, so cells cleared by earlier shots drop out of the
            // draw.
            CollectGridTileTargets();
            if (mCurrentShotCount <= 0 || mBagTileTargets.Count == 0) {
                OnUseButtonFinish();

            } else {
                //-- only launch shot if there is an actual target
                bool fireShot = false;
                GridTile gtileTarget = mBagTileTargets.NextItem();
                if (gtileTarget != null) {
                    // The drawn cell is checked again for a matchable tile, because only a cell
                    // that has one gets a shot and uses up a shot count.
                    fireShot = gtileTarget.GetMatchableTile(false, true) != null;
                }

                if (fireShot) {
                    // The projectile starts at Vector3.zero and is hidden, and its StrikeMonkey
                    // award on hit carries the effect.
                    ProjectileTile monkey = GameControl.Board().FireProjectile(TileSet.ID.Basic01, Vector3.zero, gtileTarget.GetPosition());
                    if (monkey != null) {
                        //fire an invisible shot signifying a clear hit, sell it on the animation/sfx
                        monkey.EnableSprite(false);
                        monkey.mMatchAwardOnHit = Game.MatchAward.StrikeMonkey;
                    }

                    MonoSingleton<AppConfig>.Instance.AudioSystem.Play("MonkeyShot");
                    mCurrentShotCount--;

                } else { // if no grid tile targets, pause here so monkeys aren't ridiculously fire at nothing
                    mTimer.ResetTimer();
                }
            }
        }
    }
    // ================================================================================================
    protected void CollectGridTileTargets() {
        mBagTileTargets.Clear();
        for (int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); col++) {
            for (int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); row++) {
                GridTile gtile = GameControl.Board().GetGridTileAtGPos(col, row);
                if (gtile != null) {
                    if (gtile.IsPlayableGridTile() && !gtile.IsEmptyPlayableGridTile()) {
                        // A cell that passes both the playable test and the walkable test is added
                        // to the bag twice.
                        mBagTileTargets.Add(gtile, 1);
                    }
                    if (gtile.IsWalkableGridTile()) {
                        if (!gtile.IsEmptyWalkableGridTile() || gtile.assignedActor != null) {
                            mBagTileTargets.Add(gtile, 1);
                        }
                    }
                }
            }
        }
    }
}
