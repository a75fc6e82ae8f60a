using UnityEngine;

//---------------------------------------------------------------------------
// Moves a value toward a goal, one step per call. The As* methods return
// true while the value is still changing, false once it has reached the goal
// (within the snap distance).
//   kITLinear: rate is units per second (radians per second for rotations).
//   kITSpring: rate is an ease time in seconds; closes most of the gap in that time.
//   kITTime:   rate is the total time in seconds to reach the goal from Set().
//---------------------------------------------------------------------------
public class LbInterp
{
	public enum eType
	{
		kITLinear,
		kITSpring,
		kITTime,
	}

	protected eType		mType;
	protected float		mRate;
	protected float		mSnap;
	protected float		mTimeLeft;

	public LbInterp(eType type, float rate, float snap)
	{
		Set(type, rate, snap);
	}

	public void Set(eType type, float rate, float snap)
	{
		mType = type;
		mRate = rate;
		mSnap = snap;
		mTimeLeft = rate;
	}

	//------------------------------------------------------
	public bool AsFloat(float current, float goal, float deltaTime, out float result)
	{
		float t;
		bool changing = Step(Mathf.Abs(goal - current), deltaTime, out t);
		result = changing ? current + (goal - current) * t : goal;
		return changing;
	}

	public bool AsVector(Vector3 current, Vector3 goal, float deltaTime, out Vector3 result)
	{
		float t;
		bool changing = Step(Vector3.Distance(current, goal), deltaTime, out t);
		result = changing ? Vector3.Lerp(current, goal, t) : goal;
		return changing;
	}

	public bool AsQuaternion(Quaternion current, Quaternion goal, float deltaTime, out Quaternion result)
	{
		float t;
		bool changing = Step(Quaternion.Angle(current, goal) * Mathf.Deg2Rad, deltaTime, out t);
		result = changing ? Quaternion.Slerp(current, goal, t) : goal;
		return changing;
	}

	//------------------------------------------------------
	// Fraction t of the remaining distance to cover now; false when the goal is reached.
	protected bool Step(float distance, float deltaTime, out float t)
	{
		t = 1.0f;
		if (distance <= mSnap)
			return false;

		switch (mType)
		{
			case eType.kITLinear:
				if (mRate <= 0.0f)
					return false;	// no rate (a projectile's unset acceleration): at the goal at once
				float step = mRate * deltaTime;
				if (distance - step <= mSnap)
					return false;
				t = step / distance;
				break;

			case eType.kITSpring:
				t = mRate > 0.0f ? 1.0f - (float)System.Math.Exp(-deltaTime / mRate) : 1.0f;
				break;

			case eType.kITTime:
				if (mTimeLeft <= deltaTime)
				{
					mTimeLeft = 0.0f;
					return false;
				}
				t = deltaTime / mTimeLeft;
				mTimeLeft -= deltaTime;
				break;
		}
		return distance * (1.0f - t) > mSnap;
	}
}
