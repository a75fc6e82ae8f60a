/*
 * Shows the player's picture on the map. Awake keeps the texture first set on the UITexture as a
 * fallback, and InitializeWithTexture uses it whenever the given texture is null.
 */
using UnityEngine;
using LansaLix.FileSystem;

public class MapPlayerWidget : MonoBehaviour
{
	[SerializeField]
	private UITexture _playerSprite;
	[SerializeField]
	private UISprite _avatarSprite;

	private Texture _defaultPlayerSprite;
	
	private void Awake()
	{
		_defaultPlayerSprite = _playerSprite.mainTexture;
	}

	public void InitializeWithTexture(Texture playerTexture, PlayerData.AvatarType avatarType)
	{
		if (playerTexture != null)
		{
			_playerSprite.mainTexture = playerTexture;
		}
		else
		{
			_playerSprite.mainTexture = _defaultPlayerSprite;
		}

		if (_avatarSprite != null) {
			// Avatar types other than Female and Male leave the sprite name unchanged.
			switch(avatarType)
			{
				case(PlayerData.AvatarType.Female):
					_avatarSprite.spriteName = "Icon_MapAvatarFemale";
					break;
				case(PlayerData.AvatarType.Male):
					_avatarSprite.spriteName = "Icon_MapAvatarMale";
					break;
			}
		}	
	}
}
