/*
 * Creates a copy of a prefab on Awake, places it under a fixed child of the UI camera, and
 * destroys that copy when this component is destroyed.
 */
using UnityEngine;

public class BackgroundLoader : MonoBehaviour {

    [SerializeField]
    private GameObject _backgroundPrefab;

    private GameObject _spawnedBackground;

    // Use this for initialization
    private void Awake ()
    {
        _spawnedBackground          = Instantiate(_backgroundPrefab) as GameObject;
        if (_spawnedBackground == null)
        {
            return;
        }
        _spawnedBackground.transform.parent = UICamera.mainCamera.transform.GetChild(0).GetChild(0);
        _spawnedBackground.transform.localPosition = new Vector3(0, 0, 200);
        // The prefab's scale is copied after reparenting because assigning transform.parent keeps
        // the world transform and so changes the local scale.
        _spawnedBackground.transform.localScale = _backgroundPrefab.transform.localScale;
    }

    /// <summary>
    /// Unloads the background when it is destroyed
    /// </summary>
    private void OnDestroy()
    {
        Destroy(_spawnedBackground);
    }
}
