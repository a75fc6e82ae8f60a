/*
 * Builds one 3D map line with Vectrosity on the GUI layer, with an optional mirrored arrow cap.
 * Each Draw renders the line up to the player's level. Draw does nothing until BuildLine has run.
 */
using System;
using UnityEngine;
using Vectrosity;

public class MapLineDrawer
{
    private VectorLine _line;

    public MapLineDrawer(Camera lineRenderCamera)
    {
        VectorLine.SetCamera3D(lineRenderCamera);
        VectorLine.vectorLayer3D = LayerMask.NameToLayer("GUI");
    }

    public void BuildLine(Material material, Vector3[] linePoints, Texture2D cap = null)
    {
        // Width scales with screen width: 39 at 540 pixels wide and 78 at 1080.
        _line = new VectorLine("map line", linePoints, material, 39.0f * (Screen.width / 540.0f),
                               LineType.Continuous, Joins.None);
        _line.vectorObject.transform.localPosition = new Vector3(0, 0, 0.3f);

        if (cap != null)
        {
            VectorLine.SetEndCap("Arrow", EndCap.Mirror, material, cap);
            _line.endCap = "Arrow";
        }

        // The line object is kept across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(_line.vectorObject);
    }

    public void Draw(Transform transform, int levelPlayerIsOn)
    {
        if (_line == null)
            return;

        _line.drawEnd = levelPlayerIsOn;
        _line.Draw3D(transform);
    }

    public void SetVisible(bool visible)
    {
        // Unlike Draw, this requires BuildLine to have run first.
        _line.vectorObject.SetActive(visible);
    }
}
