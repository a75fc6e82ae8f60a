/*
 * Holds the string names of button groups; the private constructor prevents instances.
 */
using UnityEngine;

public class UIButtonGroups
{
    #region Table of Contents

    /*
	HUD
	Map
	*/

    #endregion

    #region Buttons
    public const string HUD = "Button_HUD";
    public const string Map = "Button_Map";
    #endregion

    private UIButtonGroups()
    {
    }
}
