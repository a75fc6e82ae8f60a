// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UITexture. Keeps its texture; no rendering.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}
