/*
 * Shows the rewarded-ad popup. OpenPopup sets the reward text, clears the three particle systems,
 * shows the widget and starts a coroutine. The coroutine plays the sound and the emitters, runs
 * the callback at once, then after two seconds stops the emitters and hides the widget.
 */
using System;
using System.Collections;
using UnityEngine;

public class AdRewardPopupWidget : WidgetBase
{
	[InjectLinkage("Label_Reward", 0, false)]
	private UILabel _rewardLabel;

	[SerializeField]
	private ParticleSystem _coinEmitter;

	[SerializeField]
	private ParticleSystem _coinParticleEmitter;

	[SerializeField]
	private ParticleSystem _coinCrackleEmitter;

	private Action _callbackAction;

	public void OpenPopup(int reward, Action callback)
	{
		string rewardFormat = Localization.Get("TXTID_VIDEO_COMPLETE_BODY");
		// Falls back to a plain "+N" text, such as "+50", when no localized format is returned.
		if (rewardFormat != null)
		{
			_rewardLabel.text = string.Format(rewardFormat, reward);
		}
		else
		{
			_rewardLabel.text = "+" + reward;
		}
		_callbackAction = callback;
		_coinEmitter.Clear();
		_coinParticleEmitter.Clear();
		_coinCrackleEmitter.Clear();
		Show();
		StartCoroutine(PlayEmitters());
	}

	private IEnumerator PlayEmitters()
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("AdReward");
		_coinEmitter.Play();
		_coinParticleEmitter.Play();
		_coinCrackleEmitter.Play();
		if (_callbackAction != null)
		{
			_callbackAction();
		}
		yield return new WaitForSeconds(2f);
		_coinEmitter.Stop();
		_coinParticleEmitter.Stop();
		_coinCrackleEmitter.Stop();
		Hide();
	}
}
