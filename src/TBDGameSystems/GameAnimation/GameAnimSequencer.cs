/*
 * Drives one object's animation through a list of GameAnimState entries, either by turning sprite
 * animations on directly or by setting Animator parameters, and can also fade a UISprite's alpha
 * up and down for a set number of legs. Init must run first: it stores the sprite, Animator and
 * listener, picks the idle entry and initializes every entry. Trigger calls find an entry by
 * hashed parameter name and value, clear the previous target and turn the new one on, or wait for
 * the Animator to reach idle first. OnUpdate is not a Unity message, so the owner calls it each
 * frame to advance the blink and to move status from waiting to Playing to Idle, sending AnimBegin
 * and AnimEnd to the listener.
 */
using UnityEngine;

[AddComponentMenu ( "GamePlay Systems/TBDEngine/GameAnimSequencer" )]
public class GameAnimSequencer : MonoBehaviour 
{
	
	/// <summary>
	/// Default turns the target on at once; WaitForAnimatorIdle holds it until OnUpdate sees the
	/// Animator in the idle entry's state.
	/// </summary>
	public enum Mode
	{
		Default = 0,
		WaitForAnimatorIdle,
	}
	
	public enum Status
	{
		Idle = 0,
		WaitingForAnimatorIdle,
		WaitingForAnimatorPlay,
		Playing,
	};
	
	public enum AnimMethod
	{
		Sprite = 0,
		Mecanim,
		Legacy,
	};
	/// <summary>
	/// Only Sprite uses the UISprite path; every other value goes through the Animator.
	/// </summary>
	public AnimMethod	mMethod;
	public int			mTargetFPS;
	/// <summary>
	/// Searched in array order, so the first match wins; it must be non-null before any
	/// FindAnimStateEntry call, which indexes it without a check.
	/// </summary>
	public GameAnimState[]	maAnimStates;
	
	UISprite			mSprite;
	Animator 			mAnimator;
	Animation			mAnimation;
	ILbEventListener 	mListenerOwner;
	
	GameAnimState		mAnimStateIdle;
	GameAnimState		mAnimStateTarget;
	/// <summary>
	/// Name hash of the Animator's layer 0 state, refreshed on each OnUpdate.
	/// </summary>
	int					mHashStateNameCurrent;
	Status				status;

	/// <summary>
	/// Remaining fade legs; each time alpha reaches its goal, one leg is used up and the goal flips
	/// between min and max.
	/// </summary>
	protected 	int		mBlinkCount;
	protected	float 	mAlphaMin;
	protected 	float 	mAlphaMax;
	protected	float	mAlphaGoal;
	protected 	float	mAlphaCurrent;
	protected 	LbInterp mInterpAlpha = new LbInterp ( LbInterp.eType.kITLinear, 3.5f, 0.05f );
	
	
	/// <summary>
	/// The idle entry is chosen before the entries are initialized, and the closing TriggerIdle
	/// only acts in Sprite mode.
	/// </summary>
	public void Init ( UISprite sprite, Animator animator, ILbEventListener listener )
	{
		mListenerOwner	= listener;
		mAnimator		= animator;
		mSprite			= sprite;
		
		mAnimStateIdle	= ChooseIdleState ();
		if ( maAnimStates != null )
		{
			for ( int i = 0; i < maAnimStates.Length; i++ )
			{
				maAnimStates[ i ].Init ( gameObject, mMethod );
			}
		}
		TriggerIdle ();
	}
	
	public void Reset ()
	{
		BlinkEnd ();
	}
	
	/// <summary>
	/// Acts only in Sprite mode with an idle entry: it renames that entry, finds or adds a
	/// UISpriteAnimation here, and points its prefix at the state name before the entry re-reads
	/// its settings.
	/// </summary>
	public void SetStateParamsIdle ( string nameAnimState )
	{
		if ( mMethod == AnimMethod.Sprite && mAnimStateIdle != null )
		{
			mAnimStateIdle.Set ( nameAnimState, string.Empty, 0 );
			
			mAnimStateIdle.mUISpriteAnim = gameObject.GetComponent<UISpriteAnimation> ();
			if ( mAnimStateIdle.mUISpriteAnim == null )
			{
				mAnimStateIdle.mUISpriteAnim = gameObject.AddComponent<UISpriteAnimation> ();
			}
			if ( mAnimStateIdle.mUISpriteAnim != null )
			{
				mAnimStateIdle.mUISpriteAnim.namePrefix = mAnimStateIdle.stateName;
			}
			
			mAnimStateIdle.InitFromCurrentSettings ();
		}
	}
	
	/// <summary>
	/// The first entry is kept as a fallback, and each later entry flagged isIdle replaces it, so
	/// the last flagged one wins: with A, B(idle), C(idle) the result is C, and with none flagged
	/// it is A.
	/// </summary>
	public GameAnimState ChooseIdleState ()
	{
		GameAnimState result = null;
		if ( maAnimStates != null )
		{
			for ( int i = 0; i < maAnimStates.Length; i++ )
			{
				if ( result == null || maAnimStates[ i ].isIdle )
				{
					result = maAnimStates[ i ];
				}
			}
		}
		return result;
	}
	
	public void TriggerIdle ()
	{
		if ( mMethod == AnimMethod.Sprite )
		{
			Trigger ( mAnimStateIdle, Mode.Default );
		}
	}
	
	/// <summary>
	/// A failed lookup makes Trigger return false and leaves the current target untouched.
	/// </summary>
	public bool TriggerInt ( string paramName, int setting, Mode mode = Mode.Default  )
	{
		GameAnimState stateTarget = FindAnimStateEntry ( paramName, setting );
	
		return Trigger ( stateTarget, mode );
	}
	
	public bool TriggerFloat ( string paramName, float setting, Mode mode = Mode.Default  )
	{
		GameAnimState stateTarget = FindAnimStateEntry ( paramName, setting );
		
		return Trigger ( stateTarget, mode );
	}
	
	public bool TriggerBool ( string paramName, bool setting, Mode mode = Mode.Default  )
	{
		GameAnimState stateTarget = FindAnimStateEntry ( paramName, setting );
		
		return Trigger ( stateTarget, mode );
	}
	
	/// <summary>
	/// Null or unnamed entries are rejected; otherwise the previous target is cleared before the
	/// new one is stored, and true is returned.
	/// </summary>
	public bool Trigger ( GameAnimState stateTarget, Mode mode = Mode.Default  )
	{
		if ( stateTarget != null && !string.IsNullOrEmpty ( stateTarget.stateName ) )
		{
			if ( mAnimStateTarget != null )
			{
				ClearTrigger ( mAnimStateTarget );
			}
			
			mAnimStateTarget = stateTarget;
			if ( mode == Mode.Default )
			{
				status = Status.WaitingForAnimatorPlay;
				if ( mMethod == AnimMethod.Sprite )
				{
					stateTarget.TurnStateOn ( mSprite, mTargetFPS );
				}
				else
				{
					stateTarget.TurnStateOn ( mAnimator, mTargetFPS );
				}
			}
			else
			{
				status = Status.WaitingForAnimatorIdle;
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Answers only through the Animator, so without one it returns false even in Sprite mode.
	/// </summary>
	public bool IsTriggerSet ( string paramName )
	{
		GameAnimState stateTarget = FindAnimStateEntry ( paramName );
		
		if ( mAnimator != null && stateTarget != null )
		{
			return stateTarget.IsStateOn ( mAnimator );
		}
		
		return false;
	}
	
	public bool ClearTrigger ( string paramName )
	{
		GameAnimState stateTarget = FindAnimStateEntry ( paramName );
		
		return ClearTrigger ( stateTarget );
	}
	
	/// <summary>
	/// Returns true only when the entry was on and has been turned off.
	/// </summary>
	public bool ClearTrigger ( GameAnimState stateTarget )
	{
		if ( stateTarget != null )
		{
			if ( mMethod == AnimMethod.Sprite )
			{
				if ( stateTarget.IsStateOn ( mSprite ) )
				{
					stateTarget.TurnStateOff ( mSprite );
					return true;
				}
			}
			else
			{
				if ( stateTarget.IsStateOn ( mAnimator ) )
				{
					stateTarget.TurnStateOff ( mAnimator );
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reads layer 0 and needs mAnimator to be set.
	/// </summary>
	public AnimatorStateInfo GetCurrentAnimStateInfo ()
	{
		return mAnimator.GetCurrentAnimatorStateInfo ( 0 );
	}
	
	public int GetCurrentAnimStateNameHashCode ()
	{
		if ( mAnimator != null )
		{
			return mAnimator.GetCurrentAnimatorStateInfo ( 0 ).nameHash;
		}
		return 0;
	}

	/// <summary>
	/// Status starts as Idle, and after a trigger it returns to Idle only once OnUpdate sees the
	/// target state left.
	/// </summary>
	public bool HasAnimStateFinished ()
	{
		return status == Status.Idle;
	}
	
	public bool IsInAnimTransition ()
	{
		return mAnimator != null ? mAnimator.IsInTransition ( 0 ) : false;
	}
	
	public GameAnimState FindAnimStateEntry ( string paramName )
	{
		// Entries compare against the StringToHash value, so each overload hashes the name the
		// same way.
		int hashParamName = Animator.StringToHash ( paramName );
		for ( int i = 0; i < maAnimStates.Length; i++ )
		{
			if ( maAnimStates[ i ].Matches ( hashParamName ) )
			{
				return maAnimStates[ i ];
			}
		}
		return null;
	}
	
	public GameAnimState FindAnimStateEntry ( string paramName, int setting )
	{
		int hashParamName = Animator.StringToHash ( paramName );
		for ( int i = 0; i < maAnimStates.Length; i++ )
		{
			if ( maAnimStates[ i ].Matches ( hashParamName, setting ) )
			{
				return maAnimStates[ i ];
			}
		}
		return null;
	}
	
	public GameAnimState FindAnimStateEntry ( string paramName, float setting )
	{
		int hashParamName = Animator.StringToHash ( paramName );
		for ( int i = 0; i < maAnimStates.Length; i++ )
		{
			if ( maAnimStates[ i ].Matches ( hashParamName, setting ) )
			{
				return maAnimStates[ i ];
			}
		}
		return null;
	}
	
	public GameAnimState FindAnimStateEntry ( string paramName, bool setting )
	{
		int hashParamName = Animator.StringToHash ( paramName );
		for ( int i = 0; i < maAnimStates.Length; i++ )
		{
			if ( maAnimStates[ i ].Matches ( hashParamName, setting ) )
			{
				return maAnimStates[ i ];
			}
		}
		return null;
	}

	/// <summary>
	/// Normally the fade starts from the sprite's current alpha and heads to minAlpha, while
	/// reverseDirection snaps alpha to minAlpha and heads up; with maxBlinks 4 and no reverse,
	/// alpha goes down, up, down, up and is then set to 1. Needs mSprite to be set.
	/// </summary>
	public void BlinkBegin ( float speedBlink, float minAlpha, float maxAlpha, int maxBlinks, bool reverseDirection = false )
	{
		mInterpAlpha.Set ( LbInterp.eType.kITLinear, speedBlink, 0.05f );
		mBlinkCount 		= maxBlinks;
		mAlphaMin 			= minAlpha;
		mAlphaMax 			= maxAlpha;
		if ( reverseDirection )
		{
			mAlphaGoal = mAlphaMax;
			mAlphaCurrent = mAlphaMin;
			mSprite.alpha = mAlphaCurrent;
		}
		else
		{
			mAlphaGoal = mAlphaMin;
			mAlphaCurrent 		= mSprite.alpha;
		}
	}
	
	public bool IsBlinking ()
	{
		return mBlinkCount > 0;
	}
	
	public bool IsBlinkingComplete ()
	{
		return mBlinkCount <= 0;
	}
	
	/// <summary>
	/// Zeroing the count stops OnUpdate from fading, and alpha is forced to full rather than left
	/// where the fade stopped.
	/// </summary>
	public void BlinkEnd ()
	{
		mBlinkCount = 0;
		if ( mSprite != null )
		{
			mSprite.alpha = 1.0f;
		}
	}
	
	public void OnUpdate ()
	{
		if ( IsBlinking () )
		{
			// A false result from AsFloat is taken as the goal being reached, which uses up one
			// leg.
			if ( !mInterpAlpha.AsFloat ( mAlphaCurrent, mAlphaGoal, Time.deltaTime, out mAlphaCurrent ) )
			{
				if ( --mBlinkCount > 0 )
				{
					if ( mAlphaGoal == mAlphaMin )
					{
						mAlphaGoal = mAlphaMax;
					}
					else
					{
						mAlphaGoal = mAlphaMin;
					}
				}
				else
				{
					// Needed because the assignment after this branch writes mAlphaCurrent to the
					// sprite and would otherwise undo BlinkEnd's full alpha.
					mAlphaCurrent = 1.0f;
					BlinkEnd ();
				}
			}
			mSprite.alpha = mAlphaCurrent;
		}
		
		// The status steps only run with an Animator and a target, so with a sprite-only setup
		// status stays where Trigger left it.
		if ( mAnimator != null && mAnimStateTarget != null )
		{
			AnimatorStateInfo currentAnimStateInfo = mAnimator.GetCurrentAnimatorStateInfo ( 0 );
			mHashStateNameCurrent = currentAnimStateInfo.nameHash;
			
			if ( status == Status.WaitingForAnimatorIdle )
			{
				if ( mHashStateNameCurrent == mAnimStateIdle.mHashStateName )
				{
					status = Status.WaitingForAnimatorPlay;
					mAnimStateTarget.TurnStateOn ( mAnimator, mTargetFPS );
				}
			}
			else if ( status == Status.WaitingForAnimatorPlay )
			{
				// Playing starts only when no transition is running and layer 0 is in the target's
				// state; a non-looping state has its trigger cleared as soon as it starts.
				if ( !IsInAnimTransition () && mHashStateNameCurrent == mAnimStateTarget.mHashStateName )
				{
					status = Status.Playing;
					if ( !currentAnimStateInfo.loop )
					{
						ClearTrigger ( mAnimStateTarget );
					}
					if ( mListenerOwner != null )
					{
						mListenerOwner.NotifyEvent ( LbEventID.AnimBegin, null );
					}
				}
			}
			else if ( status == Status.Playing )
			{
				// Any move of layer 0 away from the target's state counts as the end of the
				// animation.
				if ( mHashStateNameCurrent != mAnimStateTarget.mHashStateName )
				{
					status = Status.Idle;
					if ( mListenerOwner != null )
					{
						mListenerOwner.NotifyEvent ( LbEventID.AnimEnd, null );
					}
				}
			}
		}
	}
}
