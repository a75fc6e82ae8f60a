// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UISpriteAnimation. Keeps the frame-name prefix and rate
// (0 = stopped); the stand-in atlas has no frame list to step through.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
	public int framesPerSecond = 30;
}
