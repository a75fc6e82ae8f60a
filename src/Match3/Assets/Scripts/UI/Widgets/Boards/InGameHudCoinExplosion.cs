/*
 * Drives the three-star celebration overlay on the board HUD. OnEarnedThreeStars is a coroutine
 * that runs the whole show in order: stars fly in one at a time with a firework each, the coin
 * panel enters, and the coin label counts up. It then waits, plays the exits, resets, calls back
 * and hides. Update and AnimateCoinText share the coin counters and the two timers: the coroutine
 * starts the count, Update advances it one coin per tick, and Update ends it once the full reward
 * is shown. Reset returns every star, effect and label to its hidden starting state, so it runs
 * both before and after the sequence.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class InGameHudCoinExplosion : WidgetBase, IBackButtonResponder, ILbEventListener
{
    /// <summary>
    /// Length in seconds of the whole count-up; AnimateCoinText divides it by the reward to get the
    /// per-coin tick.
    /// </summary>
    private const float mcCoinTimeTotal = 2f;

    [SerializeField]
    private ParticleSystem[] _vfxFireWorks;

    [SerializeField]
    private ParticleSystem[] _vfxFlash;

    [SerializeField]
    private Animation[] _animStars;

    [InjectLinkage("Coin_Text")]
    private Animation _animRootCoinText;

    [InjectLinkage("Label_Currency")]
    private UILabel _coinAmountLabel;

    /// <summary>
    /// Holds room for exactly three stars, so Init and ResetStars expect _animStars to have no more
    /// than three entries.
    /// </summary>
    private Quaternion[] mStarInitRot = new Quaternion[3];
    private int mBonusAmountTotal;
    private int mBonusAmountCurrent;

    private LbUtilTimer mCoinTimer = new LbUtilTimer();
    private LbUtilTimer mCoinTextTimer = new LbUtilTimer();
    private float mCoinTextTime;

    /// <summary>
    /// The getter reports whether mCoinTimer is on. Setting it true arms a 2-second expiry on
    /// mCoinTimer and resets the per-coin tick timer; setting it false resets both timers.
    /// </summary>
    public bool isAnimatingCoinText
    {
        get
        {
            return mCoinTimer.IsTimerOn();
        }
        set
        {
            if (value)
            {
                mCoinTimer.SetExpireDuration(mcCoinTimeTotal);
                mCoinTextTimer.ResetTimer();
            }
            else
            {
                mCoinTimer.ResetTimer();
                mCoinTextTimer.ResetTimer();
            }
        }
    }

    public override void Show()
    {

        base.Show();
    }

    public override void Hide()
    {

        base.Hide();
    }

    public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        return false;
    }

    /// <summary>
    /// Each wait uses the length of the clip that was just started, so every step lines up with its
    /// animation. Every array is indexed 0 to 2 here, so each of the star, firework and flash
    /// arrays needs at least three entries. onComplete runs after the final Reset but before Hide.
    /// </summary>
    public IEnumerator OnEarnedThreeStars(float startDelay, System.Action onComplete)
    {
        yield return new WaitForSeconds(startDelay);
        Show();
        Reset();

        AppConfig.Instance.AudioSystem.Play("Star_In");
        float waitTime = AnimateStar(0, true);
        yield return new WaitForSeconds(waitTime);
        TriggerFirework(0, true);

        waitTime = AnimateStar(1, true);
        yield return new WaitForSeconds(waitTime);
        TriggerFirework(1, true);

        waitTime = AnimateStar(2, true);
        yield return new WaitForSeconds(waitTime);
        TriggerFirework(2, true);

        waitTime = AnimateCoinTextRoot(true);
        yield return new WaitForSeconds(waitTime);

        AppConfig.Instance.AudioSystem.Play("Jackpot");
        AnimateCoins(true);
        AnimateCoinText(true);

        // Update sets the flag false once the count reaches the reward. Yielding a
        // non-YieldInstruction value makes Unity resume the coroutine on the next frame, so this
        // polls once per frame.
        while (isAnimatingCoinText)
        {
            yield return false;
        }

        yield return new WaitForSeconds(2f);

        AppConfig.Instance.AudioSystem.Play("Star_Out");
        // The three exits start together and their lengths are ignored; only the coin panel's exit
        // length is waited on.
        AnimateStar(0, false);
        AnimateStar(1, false);
        AnimateStar(2, false);

        waitTime = AnimateCoinTextRoot(false);
        yield return new WaitForSeconds(waitTime);

        Reset();
        if (onComplete != null)
        {
            onComplete();
        }

        Hide();
    }

    public void BackButtonPressed()
    {
        // Ignores the back button while a tutorial is active or the board is wrapping up.
        // Otherwise it opens the quit dialog.
        if (MonoSingleton<GameTutorial>.Instance.IsActive() || GameControl.Board().statusPlayWrapUpInProgress)
        {
            // We don't care about input cause game is in process of shutting down and we don't wanna glitch out
            return;
        }
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().ShowQuitDialog(true);
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (isAnimatingCoinText)
        {
            // Inside this branch the index mBonusAmountCurrent % 3 is always 0, so only the first
            // flash is played, on every frame that the count sits on a multiple of 3.
            if (mBonusAmountCurrent % 3 == 0)
            {
                TriggerFlash(mBonusAmountCurrent % 3, true);
            }
            if (mCoinTextTimer.IsTimerExpired())
            {
                // Re-arms the tick for the next coin. With a reward of 50, mCoinTextTime is 2 / 50
                // = 0.04 s, so the label climbs by one coin about every 0.04 s.
                mCoinTextTimer.SetExpireDuration(mCoinTextTime);
                if (mBonusAmountCurrent < mBonusAmountTotal)
                {
                    ++mBonusAmountCurrent;
                    // Shows the saved balance plus the coins counted so far. With a balance of 120
                    // and three ticks done, the label reads 123.
                    int displayedAmount = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency + mBonusAmountCurrent;
                    _coinAmountLabel.text = displayedAmount.ToString();
                }
                else
                {
                    AnimateCoinText(false);
                }
            }
        }
    }

    private void Init()
    {
        if (_animStars != null)
        {
            for (int i = 0; i < _animStars.Length; ++i)
            {
                mStarInitRot[i] = _animStars[i].transform.rotation;
            }
        }
    }

    /// <summary>
    /// Clears the coin text first, which also stops the count-up, then hides the stars and stops
    /// and clears all three fireworks and flashes.
    /// </summary>
    private void Reset()
    {
        ResetCoinText();
        ResetCoins();
        ResetStars();
        TriggerFirework(0, false);
        TriggerFirework(1, false);
        TriggerFirework(2, false);
        TriggerFlash(0, false);
        TriggerFlash(1, false);
        TriggerFlash(2, false);
    }

    /// <summary>
    /// Builds the clip name from the 1-based index, so index 0 plays "Star_FlyIn01" or
    /// "Star_Exit01". It returns that clip's length so the caller can wait for it. Without stars it
    /// returns 0.
    /// </summary>
    private float AnimateStar(int index, bool begin = true)
    {
        float waitTime = 0.0f;
        if (_animStars != null)
        {
            string animName = string.Empty;
            if (begin)
            {
                animName = string.Format("Star_FlyIn0{0}", (index + 1));
                _animStars[index].gameObject.SetActive(true);
                _animStars[index].Play(animName);
                waitTime = _animStars[index][animName].length;
            }
            else
            {
                animName = string.Format("Star_Exit0{0}", (index + 1));
                _animStars[index].Play(animName);
                waitTime = _animStars[index][animName].length;
            }
            return waitTime;
        }
        return 0f;
    }

    private void ResetStars()
    {
        if (_animStars != null)
        {
            for (int i = 0; i < _animStars.Length; ++i)
            {
                _animStars[i].Stop();
                // Restores the rotation recorded in mStarInitRot, undoing any spin left by the
                // fly-in clips.
                _animStars[i].transform.rotation = mStarInitRot[i];
                _animStars[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Play starts the effect; stop also clears the live particles so none linger. It returns the
    /// system's duration, or 0 without fireworks.
    /// </summary>
    private float TriggerFirework(int index, bool play = true)
    {
        AppConfig.Instance.AudioSystem.Play("Star_Hit");
        if (_vfxFireWorks != null)
        {
            if (play)
            {
                _vfxFireWorks[index].Play();
            }
            else
            {
                _vfxFireWorks[index].Stop();
                _vfxFireWorks[index].Clear();
            }

            return _vfxFireWorks[index].duration;
        }
        return 0.0f;
    }

    private void TriggerFlash(int index, bool play = true)
    {
        if (_vfxFlash != null)
        {
            if (play)
            {
                _vfxFlash[index].Play();
            }
            else
            {
                _vfxFlash[index].Stop();
                _vfxFlash[index].Clear();
            }
        }
    }

    private void AnimateCoins(bool play)
    {
    }

    private void ResetCoins()
    {

    }

    /// <summary>
    /// Activates the coin panel only on entry. It returns the length of the enter or exit clip for
    /// the coroutine's wait.
    /// </summary>
    private float AnimateCoinTextRoot(bool begin)
    {
        float waitTime = 0.0f;
        if (begin)
        {
            _animRootCoinText.gameObject.SetActive(true);
            _animRootCoinText.Play("Coin_TextEnter");
            waitTime = _animRootCoinText["Coin_TextEnter"].length;
        }
        else
        {
            _animRootCoinText.Play("Coin_TextExit");
            waitTime = _animRootCoinText["Coin_TextExit"].length;
        }
        return waitTime;
    }

    private void AnimateCoinText(bool begin)
    {

        if (begin)
        {
            isAnimatingCoinText = true;
            mBonusAmountTotal = AppConfig.Instance.DataManager.TuningBag.GetInt("currency_three_star_reward");
            // The reward is read from the tuning bag each time the count starts; an int divided
            // into a float gives the seconds per coin.
            mCoinTextTime = mcCoinTimeTotal / mBonusAmountTotal;

        }
        else
        {
            isAnimatingCoinText = false;
        }
    }

    private void ResetCoinText()
    {
        isAnimatingCoinText = false;
        mBonusAmountCurrent = 0;
        // Puts the label back to the saved balance with nothing added and hides the coin panel
        // until AnimateCoinTextRoot shows it again.
        _coinAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
        _animRootCoinText.gameObject.SetActive(false);
    }
}
