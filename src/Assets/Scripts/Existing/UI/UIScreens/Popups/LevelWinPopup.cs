/*
 * Shows the level-complete popup. It switches between a plain score layout and a three-star reward
 * layout, fills the localized labels, works out the score needed for the next star, reveals the
 * stars one by one with pooled particle effects, and shows the high-scores widget. ShowPopup
 * stores the caller's callback. Retry calls it with true and then hides the popup, while Cancel,
 * Next and the back button call it with false without hiding. Hide stops the reveal, resets the
 * pooled effects and clears the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelWinPopup : ModalPopupBase, IBackButtonResponder
{
	// inspector members
	//
	[InjectLinkage("Button_Cancel")]
	private UIButton _cancelButton;
	[InjectLinkage("Button_Next")]
	private UIButton _nextButton;
	[InjectLinkage("Button_Retry")]
	private UIButton _retryButton;

	[InjectLinkage("Label_LevelNumber")]
	private UILabel _levelNumberLabel;
	[InjectLinkage("Label_Counter")]
	private UILabel _scoreLabel;
	[InjectLinkage("Label_Counter_Reward")]
	private UILabel _scoreLabelReward;
	[InjectLinkage("Label_Reward_Title")]
	private UILabel _rewardLabelTitle;
	[InjectLinkage("Label_Reward_Counter")]
	private UILabel _rewardLabelCounter;
	[InjectLinkage("Label_Score")]
	private UILabel _scoreTitleLabel;
	[InjectLinkage("Label_Score_Reward")]
	private UILabel _scoreTitleLabelReward;
	[InjectLinkage("Label_Next")]
	private UILabel _nextLabel;
	[InjectLinkage("Label_Retry")]
	private UILabel _retryLabel;

	/// <summary>
	/// Set by ShowPopup and cleared by Hide. The argument is true for retry and false for leaving.
	/// </summary>
	private System.Action<bool> _dialogClosedActionCheckRetry;

	[InjectLinkage("Icon_Star1", 0)]
	[InjectLinkage("Icon_Star2", 1)]
	[InjectLinkage("Icon_Star3", 2)]
	private List<UISprite> _starSprites;

	[InjectLinkage("Label_TargetScore")]
	private UILabel _nextStarLabel;

	// private members
	[SerializeField]
	private GameObject _starRevealOneShotFx;


	/// <summary>
	/// One effect per star, created in Awake and reused on every show, so star index 0–2 maps to
	/// the same slot.
	/// </summary>
	GameObject[] _starsVfxObjectPool = new GameObject[3];

	// methods

	public void ShowPopup(int levelNumber, int numStars, int score, System.Action<bool> dialogClosedCheckRetry)
	{
		base.Show();
		
		// setup reward.
		if (GameControl.Objectives().earnedThreeStarsThisPlaythrough)
		{
			// On a three-star playthrough, the reward score panel replaces the plain one and the
			// reward title row appears, showing the currency amount from tuning data.
			_scoreLabel.transform.parent.gameObject.SetActive(false);
			_scoreLabelReward.transform.parent.gameObject.SetActive(true);

			_rewardLabelTitle.transform.parent.gameObject.SetActive(true);
			_rewardLabelCounter.text = System.String.Format(Localization.Get("TXTID_TREASURE_COUNTER"), MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("currency_three_star_reward"));
		}
		else
		{
			_scoreLabel.transform.parent.gameObject.SetActive(true);
			_scoreLabelReward.transform.parent.gameObject.SetActive(false);

			_rewardLabelTitle.transform.parent.gameObject.SetActive(false);
		}


		// setup earned score, hide the stars
		_scoreLabel.text = UIUtil.ToFormattedString(score);
		// Both score labels get the same text because only one of their parents is active at a
		// time.
		_scoreLabelReward.text = UIUtil.ToFormattedString(score);
		// The stars start hidden and appear over time; Hide stops this coroutine if the popup
		// closes mid-reveal.
		StartCoroutine(StarRevealSequence(numStars));
		
		_dialogClosedActionCheckRetry = dialogClosedCheckRetry;
		
		// some static elements
		string levelIndexText = Localization.Get("TXTID_LEVEL_INDEX");
		_levelNumberLabel.text = System.String.Format(levelIndexText, levelNumber.ToString());
		_scoreTitleLabel.text = Localization.Get("TXTID_SCORE");
		_scoreTitleLabelReward.text = Localization.Get("TXTID_SCORE");
		_rewardLabelTitle.text = Localization.Get("TXTID_TREASURE");
		_nextLabel.text = Localization.Get("TXTID_BUTTON_NEXT");
		_retryLabel.text = Localization.Get("TXTID_BUTTON_RETRY");

		// figure out target score
		var nextStarTargetScore = 0;

		// get level for this level number
		var digestData = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelNumber);
		// Without a digest the target stays 0 and the label's active state is left unchanged.
		if (digestData != null)
		{
			// already earned 3 stars - hide the label
			_nextStarLabel.transform.parent.gameObject.SetActive(numStars < 3);

			// For example, 1 star targets ScoreForTwoStars and 2 stars target ScoreForThreeStars;
			// 0 or 3 stars keep 0, and at 3 the label is hidden anyway.
			switch (numStars)
			{
				case 1:
					nextStarTargetScore = digestData.ScoreForTwoStars;
					break;
				case 2:
					nextStarTargetScore = digestData.ScoreForThreeStars;
					break;
			}
		}

		_nextStarLabel.text = System.String.Format(Localization.Get("TXTID_SCORE_TARGET"),
			UIUtil.ToFormattedString(nextStarTargetScore));

		var widgetHighScores = MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>();
		widgetHighScores.SetupLeaderboardDisplay(levelNumber);
		widgetHighScores.Show();
	}

	public override void Hide()
	{
		base.Hide();

		// Stopping the coroutine first keeps it from reactivating effects after the loop below
		// clears them.
		StopAllCoroutines();

		_dialogClosedActionCheckRetry = null;
		for(var ii = 0; ii < 3; ++ii)
		{
			// Slots that are empty or have no ParticleSystem are skipped.
			if (_starsVfxObjectPool[ii] == null ||
				_starsVfxObjectPool[ii].GetComponent<ParticleSystem>() == null)
			{
				continue;
			}

			_starsVfxObjectPool[ii].GetComponent<ParticleSystem>().Stop();
			// Clear removes live particles so the next show starts without leftovers.
			_starsVfxObjectPool[ii].GetComponent<ParticleSystem>().Clear();
			_starsVfxObjectPool[ii].SetActive(false);
		}

		MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>().gameObject.SetActive(false);
	}

	#region IBackButtonResponder

	public void BackButtonPressed() {
		OnTransitionOutOfGame(null);
	}

	#endregion
	
	#region WidgetBase
	
	protected override void Awake()
	{
		base.Awake();

		UIEventListener.Get(_cancelButton.gameObject).onClick += OnTransitionOutOfGame;
		UIEventListener.Get(_nextButton.gameObject).onClick += OnTransitionOutOfGame;
		// The callback runs before Hide, because Hide nulls it.
		UIEventListener.Get(_retryButton.gameObject).onClick += (go) =>
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			if (_dialogClosedActionCheckRetry != null)
			{
				_dialogClosedActionCheckRetry(true);//retry
			}
			Hide();
		};

		transform.localPosition = new Vector3(0, 0, -150);

		// spawn our star vfx objects
		for (int i = 0; i < _starsVfxObjectPool.Length; ++i)
		{
			_starsVfxObjectPool[i] = Instantiate(_starRevealOneShotFx) as GameObject;
			_starsVfxObjectPool[i].SetActive(false);
		}
	}
	
	#endregion
	
	private void OnTransitionOutOfGame(GameObject go)
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
		_dialogClosedActionCheckRetry(false);
	}

	/// <summary>
	/// Timing is a 0.5 s pause and then 0.5 s per star, so three stars take about 2 s in all.
	/// </summary>
	private IEnumerator StarRevealSequence(int numStarsEarned)
	{
		_starSprites.ForEach(sprite => sprite.gameObject.SetActive(false));
		yield return new WaitForSeconds(0.5f);
		
		for(var starIndex = 0; starIndex < _starSprites.Count; starIndex++)
		{
			_starSprites[starIndex].gameObject.SetActive(true);
			UIUtil.SetStarSprite(_starSprites[starIndex], starIndex, numStarsEarned);

			if (starIndex < numStarsEarned)
			{
				// The last argument rises by 0.1 per star: 1.0, 1.1, 1.2.
				MonoSingleton<AppConfig>.Instance.AudioSystem.Play("StarEarned", false, 1.0f + (starIndex * 0.1f));

				GameObject starEffect = _starsVfxObjectPool[starIndex];
				if(starEffect == null)
				{
					// Skipping here also skips the 0.5 s wait, so the next star appears at once.
					continue;
				}

				starEffect.SetActive(true);
				// Parenting under the popup keeps the effect with the popup; the scale is reset
				// after reparenting.
				starEffect.transform.parent = transform;
				starEffect.transform.position = _starSprites[starIndex].transform.position;
				starEffect.transform.localScale = Vector3.one;
				starEffect.GetComponent<ParticleSystem>().Play();
				
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
}
