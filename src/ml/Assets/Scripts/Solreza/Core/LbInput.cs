using UnityEngine;

//---------------------------------------------------------------------------
// Turns the pointer (mouse button 0) into named gestures, once per frame:
//   "Pressed"  the button went down this frame
//   "Held"     the button is down
//   "Drag"     the button is down and the pointer has moved at least
//              mDragThreshold pixels from where it was pressed
//   "Released" the button went up this frame
// Each signaled mapping carries the pointer position and its offset from
// the press position.
//---------------------------------------------------------------------------
public class LbInput : MonoSingleton<LbInput>
{
	public enum eGesture
	{
		None,
		Pressed,
		Held,
		Drag,
		Released,
	}

	public class tButtonResult
	{
		public Vector3	mPos;
		public Vector3	mDeltaPos;

		public Vector3 Pos()		{ return mPos; }
		public Vector2 DeltaPos()	{ return mDeltaPos; }
	}

	public class tControlMapping
	{
		public string			mName;
		public eGesture			mGesture;
		public bool				mSignaled;
		public tButtonResult	mButtonResult = new tButtonResult();

		public tControlMapping(eGesture gesture)
		{
			mGesture = gesture;
			mName = gesture.ToString();
		}
	}

	public float				mDragThreshold = 8.0f;	// pixels

	protected tControlMapping[]	mMappings =
	{
		new tControlMapping(eGesture.Pressed),
		new tControlMapping(eGesture.Held),
		new tControlMapping(eGesture.Drag),
		new tControlMapping(eGesture.Released),
	};
	protected Vector3			mPressPos;
	protected int				mFrameRead = -1;

	//------------------------------------------------------
	public bool IsSignaled(string name)
	{
		tControlMapping mapping;
		return GetSignaledInputData(name, out mapping);
	}

	public bool GetSignaledInputData(string name, out tControlMapping mapping)
	{
		ReadInput();
		foreach (tControlMapping iter in mMappings)
		{
			if (iter.mName == name && iter.mSignaled)
			{
				mapping = iter;
				return true;
			}
		}
		mapping = null;
		return false;
	}

	//------------------------------------------------------
	void Update()
	{
		ReadInput();
	}

	// Reads the engine's input once per frame, whoever asks first.
	protected void ReadInput()
	{
		if (mFrameRead == Time.frameCount)
			return;
		mFrameRead = Time.frameCount;

		Vector3 pos = Input.mousePosition;
		bool pressed = Input.GetMouseButtonDown(0);
		bool held = Input.GetMouseButton(0);
		bool released = Input.GetMouseButtonUp(0);

		if (pressed)
			mPressPos = pos;
		Vector3 delta = pos - mPressPos;

		foreach (tControlMapping mapping in mMappings)
		{
			switch (mapping.mGesture)
			{
				case eGesture.Pressed:	mapping.mSignaled = pressed; break;
				case eGesture.Held:		mapping.mSignaled = held; break;
				case eGesture.Drag:		mapping.mSignaled = held && delta.magnitude >= mDragThreshold; break;
				case eGesture.Released:	mapping.mSignaled = released; break;
			}
			mapping.mButtonResult.mPos = pos;
			mapping.mButtonResult.mDeltaPos = delta;
		}
	}
}
