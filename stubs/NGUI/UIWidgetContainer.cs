// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIWidgetContainer, the base of grids, tables, toggles and buttons.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
