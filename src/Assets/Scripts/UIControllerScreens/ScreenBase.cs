/*
 * Base for full screens. Awake fills the InjectLinkage fields. EnterScreen re-enables the screen's
 * interactive elements and, when _respondsToBackButton is set in the inspector, pushes the screen
 * onto UIController's back-responder stack; ExitScreen pops it again.
 */
using UnityEngine;

public class ScreenBase : MonoBehaviour, IBackButtonResponder
{
	[SerializeField]
	private bool _respondsToBackButton;

	public bool AllButtonsEnabled
	{
		get
		{
			// Reports only the first UIButton found among the children.
			return GetComponentInChildren<UIButton>().isEnabled;
		}
		set
		{
			UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, value);
		}
	}

	protected virtual void Awake()
	{
		UIUtil.InjectLinkages(this);
	}

	public virtual void EnterScreen(ScreenContext context = null)
	{
		AllButtonsEnabled = true;
		if (_respondsToBackButton)
		{
			MonoSingleton<UIController>.Instance.PushBackResponder(this);
		}
	}

	public virtual void ExitScreen()
	{
		if (_respondsToBackButton)
		{
			MonoSingleton<UIController>.Instance.PopBackResponder(this);
		}
	}

	public virtual void OnModalOpened()
	{
	}

	public virtual void OnModalClosed()
	{
	}

	public virtual void BackButtonPressed()
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
		MonoSingleton<UIController>.Instance.GoBack();
	}
}
