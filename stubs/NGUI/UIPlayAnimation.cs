// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIPlayAnimation, which marks a button that plays an Animation.
// The game only looks it up to reach that Animation.
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
}
