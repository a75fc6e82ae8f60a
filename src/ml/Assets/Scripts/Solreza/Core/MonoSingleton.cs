using UnityEngine;

//---------------------------------------------------------------------------
// One live instance per type, reached through the static Instance.
// Awake claims the slot; subclasses that must stay unique check Instance
// before calling base.Awake() and destroy themselves when it is taken.
//---------------------------------------------------------------------------
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	public static T		Instance { get; private set; }

	public virtual void Awake()
	{
		Instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
