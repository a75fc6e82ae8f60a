/*
 * Describes one animation state that drives either a sprite-frame animation component or an
 * Animator parameter. The Set overloads and Init hash the state and parameter names, and Equals
 * and Matches compare against those hashes, so one of them must run first. TurnStateOn and
 * TurnStateOff then start or stop the sprite frames, or write the trigger value or a reset value
 * to the Animator. A static scratch vector is shared by every instance for scale flipping.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameAnimState 
{
	public const int mcDefaultFPS = 30;
	
	/// <summary>
	/// The chosen type decides which Animator getter and setter are used, and which Matches
	/// overload can return true.
	/// </summary>
	public enum TriggerParamType
	{
		IntParam = 0,
		FloatParam,
		BoolParam,
	};
	

	public	string stateName;
	public	bool isIdle;
	public	bool loop;
	public 	bool flipXScale;
	public 	bool flipYScale;
	public 	string triggerParamName;
	public 	TriggerParamType triggerParamType;
	public 	int triggerIntValue;
	public 	float triggerFloatValue;
	public 	bool triggerBoolValue;
	
	/// <summary>
	/// Both hashes are filled only by InitFromCurrentSettings and stay 0 until it runs.
	/// </summary>
	[HideInInspector] public 	int mHashStateName;
	[HideInInspector] public 	int mHashParamName;
	
	/// <summary>
	/// Assigned only by Init with the Sprite method; while null, the sprite overloads only change
	/// the scale.
	/// </summary>
	[HideInInspector] public 	UISpriteAnimation mUISpriteAnim;
	
	public GameAnimState ()
	{
	}
	
	public GameAnimState ( string stateName, string paramName, int setting )
	{
		Set ( stateName, paramName, setting );
	}

	/// <summary>
	/// Every instance overwrites this on each sprite TurnStateOn or TurnStateOff call.
	/// </summary>
	static Vector3 mVecResult = new Vector3 ();
	
	/// <summary>
	/// Calling any Set overload after Init also resets the sprite frame rate to 0, which stops that
	/// animation.
	/// </summary>
	public void Set ( string nameAnimState, string nameTriggerParam, int setting )
	{
		stateName 			= nameAnimState;
		triggerParamName 	= nameTriggerParam;
		triggerParamType 	= TriggerParamType.IntParam;
		triggerIntValue		= setting;
		InitFromCurrentSettings ();
	}
	
	public void Set ( string nameAnimState, string nameTriggerParam, float setting )
	{
		stateName 			= nameAnimState;
		triggerParamName 	= nameTriggerParam;
		triggerParamType 	= TriggerParamType.FloatParam;
		triggerFloatValue	= setting;
		InitFromCurrentSettings ();
	}
	
	public void Set ( string nameAnimState, string nameTriggerParam, bool setting )
	{
		stateName 			= nameAnimState;
		triggerParamName 	= nameTriggerParam;
		triggerParamType 	= TriggerParamType.BoolParam;
		triggerBoolValue	= setting;
		InitFromCurrentSettings ();
	}
	
	public void Init ( GameObject gameObj, GameAnimSequencer.AnimMethod method )
	{
		if ( method == GameAnimSequencer.AnimMethod.Sprite )
		{
			mUISpriteAnim = gameObj.AddComponent<UISpriteAnimation> ();
			if ( mUISpriteAnim != null )
			{
				// The prefix ties the component's frames to this state's name.
				mUISpriteAnim.namePrefix = stateName;
			}
		}
		InitFromCurrentSettings ();
	}
	
	public void InitFromCurrentSettings ()
	{
		mHashStateName 	= Animator.StringToHash ( stateName );
		mHashParamName 	= Animator.StringToHash ( triggerParamName );
		if ( mUISpriteAnim != null )
		{
			// A frame rate of 0 is the off marker that IsStateOn reads.
			mUISpriteAnim.framesPerSecond = 0;
		}
	}
	
	/// <summary>
	/// Only the two name hashes are compared, so states differing only in trigger type or value
	/// count as equal.
	/// </summary>
	public bool Equals ( GameAnimState other )
	{
		if ( mHashStateName != other.mHashStateName )
		{
			return false;
		}
		if ( mHashParamName != other.mHashParamName )
		{
			return false;
		}
		return true;
	}
	
	public bool Matches ( int paramNameHashCode )
	{
		return mHashParamName == paramNameHashCode;
	}
	
	/// <summary>
	/// All three must agree: a state for parameter hash h with int 2 matches (h, 2), but the float
	/// overload with (h, 2.0f) returns false.
	/// </summary>
	public bool Matches ( int paramNameHashCode, int setting )
	{
		if ( mHashParamName == paramNameHashCode )
		{
			if ( triggerParamType == TriggerParamType.IntParam )
			{
				if ( triggerIntValue == setting )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public bool Matches ( int paramNameHashCode, float setting )
	{
		if ( mHashParamName == paramNameHashCode )
		{
			if ( triggerParamType == TriggerParamType.FloatParam )
			{
				// Float values are compared exactly, with no tolerance.
				if ( triggerFloatValue == setting )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public bool Matches ( int paramNameHashCode, bool setting )
	{
		if ( mHashParamName == paramNameHashCode )
		{
			if ( triggerParamType == TriggerParamType.BoolParam )
			{
				if ( triggerBoolValue == setting )
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public bool IsStateOn ( UISprite sprite )
	{
		// The result depends only on this state's own component; the sprite argument is not read.
		return mUISpriteAnim != null ? mUISpriteAnim.framesPerSecond > 0 : false;
	}
	
	public bool IsStateOn ( Animator animator )
	{
		if ( animator != null )
		{
			switch ( triggerParamType )
			{
				case TriggerParamType.IntParam:
					// Int counts as on when positive and float when nonzero, while bool returns
					// the raw value whatever triggerBoolValue is.
					return animator.GetInteger ( mHashParamName ) > 0;
				case TriggerParamType.FloatParam:
					return animator.GetFloat ( mHashParamName ) != 0.0f;
				case TriggerParamType.BoolParam:
					return animator.GetBool ( mHashParamName );
			}
		}
		return false;
	}
	
	public void TurnStateOn ( UISprite sprite, int targetFPS )
	{
		if ( sprite != null )
		{
			mVecResult = sprite.transform.localScale;
			// The flip multiplies the current scale, so repeated calls toggle it: an x of 2
			// becomes -2, then 2 again.
			mVecResult.x *= flipXScale ? -1.0f : 1.0f;
			mVecResult.y *= flipYScale ? -1.0f : 1.0f;
			sprite.transform.localScale = mVecResult;
		}
		if ( mUISpriteAnim != null )
		{
			// A targetFPS of 0 or below falls back to 30.
			mUISpriteAnim.framesPerSecond = targetFPS > 0 ? targetFPS : mcDefaultFPS;
		}
	}
	
	/// <summary>
	/// targetFPS is ignored on this path.
	/// </summary>
	public void TurnStateOn ( Animator animator, int targetFPS )
	{
		if ( animator != null )
		{
			switch ( triggerParamType )
			{
				case TriggerParamType.IntParam:
					animator.SetInteger ( mHashParamName, triggerIntValue );
					break;
				case TriggerParamType.FloatParam:
					animator.SetFloat ( mHashParamName, triggerFloatValue );
					break;
				case TriggerParamType.BoolParam:
					animator.SetBool ( mHashParamName, triggerBoolValue );
					break;
			}
		}
	}
	
	public void TurnStateOff ( UISprite sprite )
	{
		if ( sprite != null )
		{
			mVecResult = sprite.transform.localScale;
			// Abs clears any negative scale, including one not set by this state.
			mVecResult.x = Mathf.Abs ( mVecResult.x );
			mVecResult.y = Mathf.Abs ( mVecResult.y );
			sprite.transform.localScale = mVecResult;
		}
		if ( mUISpriteAnim != null )
		{
			mUISpriteAnim.framesPerSecond = 0;
		}
	}
	
	public void TurnStateOff ( Animator animator )
	{
		if ( animator != null )
		{
			switch ( triggerParamType )
			{
				case TriggerParamType.IntParam:
					animator.SetInteger ( mHashParamName, 0 );
					break;
				case TriggerParamType.FloatParam:
					animator.SetFloat ( mHashParamName, 0.0f );
					break;
				case TriggerParamType.BoolParam:
					// With triggerBoolValue false, turning off writes true, so IsStateOn then
					// returns true.
					animator.SetBool ( mHashParamName, !triggerBoolValue );
					break;
			}
		}
	}
}
