/*
 * Loading screen that, on Start, sets its z to 10 minus the first UIRoot's manual height and shows
 * a localized label.
 */
using UnityEngine;

public class LoadScreen : ScreenBase
{
    [InjectLinkage("Label")]
    private UILabel _label;

    [SerializeField]
    private UITexture _middleBackgroundPiece;

    private void Start()
    {
        transform.localPosition = new Vector3(0, 0, -UIRoot.list[0].manualHeight + 10);
        _label.text = Localization.Get("TXTID_LOAD_SCREEN");
        
        // A middle background piece drawn 2 units tall or less is hidden.
        if (_middleBackgroundPiece.drawingDimensions.w - _middleBackgroundPiece.drawingDimensions.y <= 2f)
        {
            _middleBackgroundPiece.gameObject.SetActive(false);
        }
    }
}
