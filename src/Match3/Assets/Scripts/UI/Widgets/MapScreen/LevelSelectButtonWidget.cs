/*
 * A map-screen button for one MapNode. Initialize must run first: it stores the node, hooks the
 * click callback, and for gate nodes spawns a gate icon whose check mark starts hidden.
 * RecalculateVisualState then shows earned stars or the gate's check from saved player data.
 * GateUnlockVisualSequence animates that check mark, so it only works on gate buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class LevelSelectButtonWidget : MonoBehaviour
{
    [SerializeField]
    private GameObject _gateIconPrefab;

    [SerializeField]
    private UILabel _levelNumberLabel;

    [SerializeField]
    private UIButton _button;

    [SerializeField]
    private List<UISprite> _starSprites;

    private GameObject _gateCheckIcon;

    public int LevelNumber { get; private set; }

    public MapNode MapNode { get; private set; }

    /// <summary>
    /// Each call adds another click subscription, so calling it twice on one button fires the
    /// callback twice.
    /// </summary>
    public void Initialize(MapNode node, UIEventListener.VoidDelegate buttonClickCallback)
    {
        MapNode = node;
        LevelNumber = node.LevelIndex;

        UIEventListener.Get(_button.gameObject).onClick += buttonClickCallback;

        if (node.Type == MapNode.NodeType.Gate)
        {
            GameObject gateIcon = GameObject.Instantiate(_gateIconPrefab) as GameObject;
            gateIcon.transform.parent = transform;
            gateIcon.transform.localPosition = Vector3.zero;
            gateIcon.transform.localScale = Vector3.one;
            // Only gate nodes get a check icon; for any other node _gateCheckIcon stays null.
            _gateCheckIcon = gateIcon.transform.FindChild("Icon_Check").gameObject;
            _gateCheckIcon.SetActive(false);
            _levelNumberLabel.text = string.Empty;
        }
        else
        {
            _levelNumberLabel.text = node.LevelIndex.ToString();
        }
    }

    public void RecalculateVisualState()
    {
        int stars;

        if (MapNode.Type == MapNode.NodeType.Gate)
        {
            stars = 0;
            _gateCheckIcon.SetActive(AppConfig.Instance.DataManager.LocalPlayerData.HasMetGateCriteria(MapNode.LevelIndex));
        }
        else
        {
            List<int> levelStars = AppConfig.Instance.DataManager.LocalPlayerData.LevelStars;
            // Level numbers are 1-based, so level 1 reads LevelStars[0]. A level past the end of
            // the list counts as 0 stars; for example, level 5 with three saved entries shows no
            // stars.
            stars = levelStars.Count <= (LevelNumber - 1) ? 0 : levelStars[LevelNumber - 1];
        }

        // If no stars earned, hide the star widget.
        if (stars == 0)
        {
            // Toggles the parent of the first star sprite, so all star sprites are expected to
            // share that parent.
            _starSprites[0].transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _starSprites[0].transform.parent.gameObject.SetActive(true);

            for (int i = 0; i < _starSprites.Count; ++i)
            {
                UIUtil.SetStarSprite(_starSprites[i], i, stars);
            }
        }
    }

    public IEnumerator GateUnlockVisualSequence(GameObject gateUnlockVfxPrefab)
    {
        AppConfig.Instance.AudioSystem.Play("Match");
        // Scales the check from 2x down to its current size over 0.5 s, then waits for that tween
        // to finish.
        HOTween.From(_gateCheckIcon.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2, 2), false).Ease(EaseType.EaseInCubic));
        yield return new WaitForSeconds(0.5f);

        AppConfig.Instance.AudioSystem.Play("LineBombExplode");
        var unlockVfx = GameObject.Instantiate(gateUnlockVfxPrefab) as GameObject;
        unlockVfx.transform.parent = this.transform;
        // Places the effect 200 units above the prefab's own local position. UIController destroys
        // it once it stops emitting, and the sequence waits a further 1 s.
        unlockVfx.transform.localPosition = gateUnlockVfxPrefab.transform.localPosition + new Vector3(0, 200);
        unlockVfx.transform.localScale = Vector3.one;
        MonoSingleton<UIController>.Instance.DestroyWhenDoneEmitting(unlockVfx.GetComponent<ParticleSystem>());

        yield return new WaitForSeconds(1f);
    }
}
