/*
 * Shows an actor's health as a row of pip sprites that follow the actor. RegisterActor must run
 * first: it whitens the pips, shows one per point of rounded max health and spaces up to three of
 * them. LateUpdate then keeps the bar above the actor and darkens spent pips until UnregisterActor
 * clears the link.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthBarWidget : MonoBehaviour
{
	#region inspector assigned
	[SerializeField] private List<UISprite> _healthSprites;
	#endregion

	private Actor _registeredActor;

	#region public methods

	public void RegisterActor(Actor actor)
	{
		_registeredActor = actor;
		// Max health 2.6 rounds to 3 pips; counts above three keep the pips' existing positions.
		var healthCount = Mathf.RoundToInt(actor.mHealthMax);
		for(int i = 0; i < _healthSprites.Count; i ++)
		{
			// Resetting the colour matters because UpdateHealthDisplay only darkens pips and never
			// whitens them.
			_healthSprites[i].color = Color.white;
			_healthSprites[i].gameObject.SetActive( i < healthCount);
		}
		switch(healthCount)
		{
			case 1:
				_healthSprites[0].transform.localPosition = new Vector3(0, 0);
				break;
			case 2:
				_healthSprites[0].transform.localPosition = new Vector3(-8, 0);
				_healthSprites[1].transform.localPosition = new Vector3(8, 0);
				break;
			case 3:
				_healthSprites[0].transform.localPosition = new Vector3(-16, 0);
				_healthSprites[1].transform.localPosition = new Vector3(0, 0);
				_healthSprites[2].transform.localPosition = new Vector3(16, 0);
				break;
		}
	}

	public void UnregisterActor()
	{
		_registeredActor = null;
	}
	#endregion

	#region Unity lifecycle methods

	void LateUpdate()
	{
		if(_registeredActor != null)
		{
			var pos = _registeredActor.transform.localPosition + new Vector3(0, 28);
			pos.z = -20;
			transform.localPosition = pos;
			UpdateHealthDisplay();
		}
	}
	#endregion
	
	#region private methods
	void UpdateHealthDisplay()
	{
		var currentHealth = _registeredActor.currentHealth;
		for(int i = 0; i < _healthSprites.Count; i ++)
		{
			if(_healthSprites[i].gameObject.activeSelf)
			{
				// With currentHealth 1 and three pips, pips 1 and 2 darken and pip 0 stays white.
				if(currentHealth <= i)
				{
					_healthSprites[i].color = new Color32(98, 47, 47, 255);
				}
			}
		}
	}
	#endregion
}
