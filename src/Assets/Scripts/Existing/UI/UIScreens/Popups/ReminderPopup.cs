/*
 * Slides a goal reminder down to the centre, holds it there, then slides it out below. It hides
 * when the tween sequence ends or when the dismiss collider is tapped. Either way Hide kills the
 * sequence and runs the dismiss callback once.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ReminderPopup : ModalPopupBase
{
	private const float VERTICAL_INOUT_POS = 600f;

	// inspector members
	//
	[InjectLinkage("DismissCollider")]
	private GameObject _dismissButton;

	[InjectLinkage("Icon_Goal")]
	private UISprite _objectiveIcon;
	[InjectLinkage("Label_ObjectiveAmount")]
	private UILabel _objectiveLabel;
	[InjectLinkage("Label_LimitAmount")]
	private UILabel _limitAmountLabel;

	// private members
	//
	private Action _onDismissAction;
	private Sequence _tweenSequence;

	// public methods
	//
	public void ShowPopup(string goalMessage, string limitMessage, Action onDismissAction)
	{
		base.Show();

		AppConfig.Instance.AudioSystem.Play("SlideIn");
		// Start and ShowPopup both place the popup 600 units above its resting position, so it
		// slides in from above.
		transform.localPosition = new Vector3(0, VERTICAL_INOUT_POS, -150);
		UIUtil.SetSpriteBasedOnGameMode(GameControl.Objectives().GetGameMode(), _objectiveIcon);
		_objectiveLabel.text = goalMessage;
		_limitAmountLabel.text = limitMessage;
		_onDismissAction = onDismissAction;

		_tweenSequence = new Sequence(new SequenceParms().OnComplete(Hide));
		_tweenSequence.Append(
			HOTween.To(
				transform,
				0.5f,
				new TweenParms()
					.Prop("localPosition", new Vector3(0, 0, -150))
					.Ease(EaseType.EaseOutBack)
			)
		);
		// Tweening by a zero offset relative to the current position moves nothing, so this 3.5
		// second step only holds the popup in place before the exit slide.
		_tweenSequence.Append(
			HOTween.To(
				transform,
				3.5f,
				new TweenParms()
					.Prop("localPosition", Vector3.zero, true) // For the delay
					.OnComplete(() => {
						AppConfig.Instance.AudioSystem.Play("SlideOut");
					})
			)
		);
		_tweenSequence.Append(
			HOTween.To(
				transform,
				0.5f,
				new TweenParms()
					.Prop("localPosition", new Vector3(0, -VERTICAL_INOUT_POS, -150))
					.Ease(EaseType.EaseInBack)
			)
		);
		_tweenSequence.Play();
	}
	
	#region WidgetBase

	public override void Hide()
	{
		// Killing the sequence here keeps a tapped dismiss from letting the rest of the slide
		// carry on after the popup hides.
		_tweenSequence.Kill();

		if (_onDismissAction != null) {
			_onDismissAction();
		}

		_onDismissAction = null;

		base.Hide();
	}

	protected override void Awake()
	{
		base.Awake();

		UIEventListener.Get(_dismissButton).onClick += (GameObject go) =>
		{
			AppConfig.Instance.AudioSystem.Play("ButtonPress");
			AppConfig.Instance.AudioSystem.Play("SlideOut");

			Hide();
		};
	}

	#endregion

	private void Start()
	{
		transform.localPosition = new Vector3(0, VERTICAL_INOUT_POS, -150);
	}
}
