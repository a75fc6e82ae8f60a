/*
 * Plays a list of text lines one after another: each slides in, waits for a tap, then slides out.
 * A completion action runs after the last line. Initialize must come before Show, because Show
 * starts the TextDisplaySequence coroutine over the stored lines; Hide stops it. The continue
 * button and the catch-all object both set a shared request flag that the coroutine polls. Skip
 * stops the coroutine and calls the completion action at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CutsceneTextWidget : WidgetBase
{
	[InjectLinkage("Label_Text", 0, false)]
	private UILabel _textLabel;

	[InjectLinkage("Button_Continue", 0, false)]
	private UIButton _continueButton;

	[InjectLinkage("Button_Skip", 0, false)]
	private UIButton _skipButton;

	[InjectLinkage("Label_Skip", 0, false)]
	private UILabel _skipLabel;

	[InjectLinkage("Label_Continue", 0, false)]
	private UILabel _continueLabel;

	[InjectLinkage("MoveRoot", 0, false)]
	private Transform _textMoveRoot;

	[InjectLinkage("CatchAllButton", 0, false)]
	private GameObject _catchAllButtonGameObject;

	private Action _cutsceneCompleteAction;

	private List<string> _cutsceneTextLines;

	/// <summary>
	/// Cleared at the start of each line, but not during the slide-in. A tap 0.2s into a line's
	/// entry therefore makes that line leave as soon as its 0.5s entry wait ends.
	/// </summary>
	private bool _moveToNextTextRequested;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_continueButton.gameObject).onClick += delegate
		{
			RequestMoveToNext();
		};
		UIEventListener.Get(_catchAllButtonGameObject).onClick += delegate
		{
			RequestMoveToNext();
		};
		UIEventListener.Get(_skipButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			// Stopping the coroutine first keeps the sequence from calling the completion action a
			// second time; skip does not hide the widget itself.
			StopAllCoroutines();
			if (_cutsceneCompleteAction != null)
			{
				_cutsceneCompleteAction();
			}
		};
		_continueLabel.text = Localization.Get("TXTID_BUTTON_CONTINUE");
		_skipLabel.text = Localization.Get("TXTID_BUTTON_SKIP");
	}

	private void RequestMoveToNext()
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
		_moveToNextTextRequested = true;
	}

	/// <summary>
	/// textLines must be non-null before Show, since iterating a null list throws.
	/// </summary>
	public void Initialize(List<string> textLines, bool hasSkipButton, Action completeAction)
	{
		_cutsceneTextLines = textLines;
		_cutsceneCompleteAction = completeAction;
		_moveToNextTextRequested = false;
		_skipButton.gameObject.SetActive(hasSkipButton);
	}

	public override void Show()
	{
		base.Show();
		StartCoroutine(TextDisplaySequence());
	}

	public override void Hide()
	{
		StopAllCoroutines();
		base.Hide();
	}

	private IEnumerator TextDisplaySequence()
	{
		foreach (string cutsceneTextLine in _cutsceneTextLines)
		{
			_moveToNextTextRequested = false;
			_textLabel.text = cutsceneTextLine;
			// Each line starts at x 550 and slides to 0 over 0.5s with an overshooting ease.
			_textMoveRoot.localPosition = new Vector3(550f, _textMoveRoot.localPosition.y);
			Holoville.HOTween.HOTween.To(_textMoveRoot, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(0f, _textMoveRoot.localPosition.y)).Ease(Holoville.HOTween.EaseType.EaseOutBack));
			// The wait matches the 0.5s tween length.
			yield return new WaitForSeconds(0.5f);
			while (!_moveToNextTextRequested)
			{
				// Yielding a plain value resumes the coroutine on the next frame, so the flag is
				// checked once per frame.
				yield return false;
			}
			// The line slides out to x -550, and the 0.5s wait lets that finish before the next
			// line appears.
			Holoville.HOTween.HOTween.To(_textMoveRoot, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(-550f, _textMoveRoot.localPosition.y)).Ease(Holoville.HOTween.EaseType.EaseInBack));
			yield return new WaitForSeconds(0.5f);
		}
		// Coroutines run up to their first yield inside StartCoroutine, so an empty list makes the
		// completion action run during Show. The action is not cleared and the widget is not
		// hidden here.
		if (_cutsceneCompleteAction != null)
		{
			_cutsceneCompleteAction();
		}
	}
}
