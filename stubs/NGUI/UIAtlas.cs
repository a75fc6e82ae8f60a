// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIAtlas, the sprite sheet a UISprite names. The game only passes it around.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
