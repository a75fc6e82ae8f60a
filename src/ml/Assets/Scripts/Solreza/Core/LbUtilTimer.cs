using UnityEngine;

//---------------------------------------------------------------------------
// Game-time countdown. A timer that is off counts as expired; IsTimerOn tells
// whether it has been started since the last reset.
//---------------------------------------------------------------------------
public class LbUtilTimer
{
	protected bool		mIsOn;
	protected float		mTimeStart;
	protected float		mDuration;

	public LbUtilTimer() {}

	// Starts (or restarts) the countdown.
	public void SetExpireDuration(float durationInSecs)
	{
		mDuration = durationInSecs;
		SetExpireDuration();
	}

	// Restarts with the last duration.
	public void SetExpireDuration()
	{
		mTimeStart = Time.time;
		mIsOn = true;
	}

	public void ResetTimer()
	{
		mIsOn = false;
	}

	public bool IsTimerOn()
	{
		return mIsOn;
	}

	public bool IsTimerExpired()
	{
		return !mIsOn || Time.time >= mTimeStart + mDuration;
	}

	public float GetTimeRemainingInSecs()
	{
		if (!mIsOn)
			return 0.0f;

		return Mathf.Max(0.0f, mTimeStart + mDuration - Time.time);
	}
}
