using UnityEngine;

//
// Base class for all Hero self-actuated abilities
//
public class HeroAbility : MonoBehaviour, ILbEventListener
{
    public enum Status
    {
        Idle,
        Disabled,
        WaitingForTileSelection,
        WaitingForInputRelease,
        WaitingForPortrait,
        InProgress,
        WaitingToFinish,
    }

    [System.Flags]
    public enum Rules
    {
        None = 0,
        UsesCustomUIElementHandling = (1 << 0),
        UsesCustomSoundTriggers     = (1 << 1),
    }

    public enum ActivationType
    {
        ChargeUp,
        Consumable,
        InfiniteUse,
    }

    public enum EquipType
    {
        Never,      // model is never shown equipped to character
        OnUse,      // model is shown equipped to character when used, then placed back down when finished
        Always      // model is always shown equipped to character
    }

        // Point system
    public bool[] activatedBy = new bool[17]; // Bool flag for whether this item can be activated by a certain type of tile match
    public bool mCostsATurnToUse;                       // Set in inspector as to whether this tool needs to take a turn on use or not (to trigger enemy turn etc)
    protected const float mcAlphaFull = 1.0f;
    protected const float mcAlphaNormal = 1.0f;
    protected const float mcAlphaDim = 0.5f;
    protected const float mcAlphaDimLow = 0.35f;

    //inspector editable variables
    //----------------------------
            // --avatar portrait visual
    public UIAtlas atlasPrefab;                 // atlas prefab used for all sprites, shared by all in one prefab
    public string spriteNameEnabled;            // name of sprite in atlas representing active tool use
    public string spriteNameAux;                // name of sprite in atlas representing ??? (optional for some tools, as needed)
    public ParticleSystem vfxPrefabAux;
    public ToolPortraitWidget widgetPrefabPortrait; // UI prefab for portrait and tool sprite sequence
    public float multiplierEffect;              // multiplier to be referenced in primary effect (damage, heals, etc)
    public EquipType mEquipType;                // what triggers the tool model to appear on the character
    public GameObject ModelPrefab;              // the in-world visual model prefab
    public ActivationType mActivateType;        // how item activation is accrued
    public int pointTotalToActivate;            // combos for tile activations
             
    //derived variables
    //-----------------
    protected Rules mRules;                     // variable for quickly enabling/disabling behavior or sets of behaviors
    protected Status mStatus;                   // current activation state of the item
    protected float mCurrentPoints;             // combos for tile activations
    public float CurrentPoints { get { return mCurrentPoints; } }
    
    protected Actor mPlayerHero;
    protected ToolButtonWidget mLinkedWidget;
    protected ToolPortraitWidget mPortrait;
    protected GameObject mModel;

    public string EnabledSpriteName { get { return (spriteNameEnabled); } }
    public ToolButtonWidget LinkedWidget { get { return mLinkedWidget; } }

    public virtual string FacebookOpenGraphObjectId { get { return (string.Empty); } }

    public virtual Game.ToolType GetToolType()
    {
        return Game.ToolType.Unspecified;
    }

    public virtual void InitForLevel(ToolButtonWidget widget)
    {
        mLinkedWidget = widget;
        widget.LinkedTool = this;
        widget.OnToolClicked += OnUseButtonClicked;
        ResetStatus();

        BuildModel();
        BuildPortrait();
    }

    public virtual void DeinitForLevel()
    {
        RemoveModel();
        RemovePortrait();
    }

        
            // Rules are useful for altering behavior programatically
    public void ClearRules()                                    { mRules = Rules.None; }
    public void SetRule(Rules rule)                             { mRules |= rule; }
    /// <summary>
    /// True if any bit of the given rule set is present.
    /// </summary>
    public bool IsRuleSet(Rules rule)                           { return ((mRules & rule) != Rules.None); }

    public Actor GetLinkedActor()
    {
        // The hero is looked up once and cached.
        if (mPlayerHero == null)
        {
            mPlayerHero = GameControl.ZoneManager().GetPlayerHero();
        }

        return (mPlayerHero);
    }

    public Vector3 GetPosition()
    {
        // Zero when no widget is linked. Only one parent level's local offset is added.
        Vector3 position = new Vector3();
        if (mLinkedWidget != null)
        {
            position = mLinkedWidget.transform.localPosition;
            if (mLinkedWidget.transform.parent != null)
            {
                position += mLinkedWidget.transform.parent.localPosition;
            }
        }

        return (position);
    }

    
            // Turn off animations, fades, etc and reset to initial states
    public virtual void ResetTool()
    {
        // Points are zeroed first. ResetStatus then refills InfiniteUse and owned Consumable
        // tools, so only ChargeUp tools end up empty.
        SetPoints(0f);
        ResetStatus();
    }

    public virtual void ResetStatus()
    {
        // ChargeUp has no case, so its accumulated points survive a status reset.
        switch (mActivateType)
        {
            case ActivationType.InfiniteUse:
                SetPoints(pointTotalToActivate);    
                break;

            case ActivationType.Consumable:
                // Consumables are full when at least one is owned and empty otherwise.
                SetPoints((MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(GetToolType()) > 0) ? pointTotalToActivate : 0);
                break;
        }

        SetStatus(Status.Idle);
    }

    public void SetStatus(Status status)
    {
        mStatus = status;
    }

    public bool IsStatus(Status status)
    {
        return (mStatus == status);
    }

    public bool IsActive()
    {
        return (mStatus != Status.Idle);
    }

    public bool IsUseButtonEnabled()
    {
        // Consumables are enabled regardless of points; whether any are owned is not checked here.
        if (mActivateType == ActivationType.Consumable)
        {
            return (true);
        }

        return (mCurrentPoints >= pointTotalToActivate);
    }

    public virtual bool ShouldChargeATurnOnUse()
    {
        return (mCostsATurnToUse);
    }

    
            // Equipping logic
    public void Equip(Transform locator)
    {
        if (mModel != null)
        {
            mModel.gameObject.SetActive(true);
            // Position and scale are reset so the model sits on the locator.
            mModel.transform.parent = locator;
            mModel.transform.localPosition = Vector3.zero;
            mModel.transform.localScale = Vector3.one;
        }
    }

    public void Unequip()
    {
        if (mModel != null)
        {
            if (mModel.GetComponent<Animation>() != null)
            {
                mModel.GetComponent<Animation>().Stop();
            }
            // The model is detached before hiding so it no longer follows the old locator.
            mModel.transform.parent = null;
            mModel.gameObject.SetActive(false);
        }
    }

    public void PlayUseAnimation()
    {
        if (mModel != null)
        {
            Animation anim = mModel.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play();
            }
        }
    }

    
            // For initialization
    public void GrantFullToolCharge()
    {
        SetPoints(pointTotalToActivate);
    }

    
            // Is this tile an actively used tool object?
    public static bool IsTileActiveToolOverlay(GameTile prop)
    {
        if (prop == null || !prop.IsOverlayToolTile())
        {
            return (false);
        }

        // Only a fully opaque sprite counts. Tiles dimmed to 0.5 or 0.35 are not active overlays.
        if ((prop.GetSprite() == null) || (prop.GetSprite().alpha < mcAlphaFull))
        {
            return (false);
        }

        return (true);
    }

    
            // Public interface for triggering events (usually for monsters)
    public void OnTriggerExternally(Actor player = null)
    {
        // The passed player replaces the cached hero and is what later GetLinkedActor calls
        // return.
        mPlayerHero = (player != null) ? player : GetLinkedActor();

        OnUseButtonClicked();
    }

    public void OnUseButtonClicked()
    {
        // If already in use, ignore click
        if (GameControl.ZoneManager().CountActiveHeroAbilities() > 0)
        {
            return;
        }

        if (IsUseButtonEnabled())
        {
            bool finishImmediately = true;      // force for now, until we have a skip/cancel button for viewing cast anims, or need it for special cases
            OnUseButtonBegin(finishImmediately);
        }
        else
        {
            // A click on a disabled button acts as cancel only while waiting for tile selection.
            if (IsStatus(Status.WaitingForTileSelection))
            {
                OnUseButtonCancel();
            }
        }
    }

    public virtual void OnUseButtonCancel()
    {
        if (!GameControl.GameTutorial().IsActive())
        {
            GameControl.Board().LimitInput(false);
        }
        //Account for tools with custom triggered sounds
        if (!IsRuleSet(Rules.UsesCustomSoundTriggers))
        {
            AppConfig.Audio().Play("ToolCanceled");
        }

        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerToolCanceled);
        OnStatusIdle();
    }

    public virtual void OnPortraitSequenceFinish()
    {
        OnUseButtonFinish();
    }

    protected virtual void OnUseButtonBegin(bool finishImmediately = true)
    {
        // Board input is left alone during an active tutorial. Begin limits it and finish or
        // cancel release it.
        if (!GameControl.GameTutorial().IsActive())
        {
            GameControl.Board().LimitInput(true);
        }
        //Account for tools with custom triggered sounds
        if (!IsRuleSet(Rules.UsesCustomSoundTriggers))
        {
            AppConfig.Audio().Play("ToolUsed");
        }
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerToolTriggered);

        if (finishImmediately)
        {
            OnUseButtonFinish();
        }
    }

    protected virtual void OnUseButtonFinish()
    {
        if (!GameControl.GameTutorial().IsActive())
        {
            GameControl.Board().LimitInput(false);
        }

        //Update their save data number of tools
        MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.RemoveToolCharges(GetToolType(), 1);
        if (mActivateType == ActivationType.Consumable)
        {
            MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(false);
        }
        if (mLinkedWidget != null)
        {
            mLinkedWidget.ToolWasUsed();
        }

        // Zeroing only sticks for ChargeUp tools. OnStatusIdle calls ResetStatus, which refills
        // InfiniteUse tools and refills Consumable tools while any are still owned.
        mCurrentPoints = 0;
        OnStatusIdle();

        if (ShouldChargeATurnOnUse())
        {
            // PlayerTookAction goes out before PlayerToolFinished, so listeners see the turn cost
            // first.
            MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerTookAction);
        }
        // The shared static buffer is filled right before the broadcast that reads it.
        LbEventSys.msDataBuffer.mfParam = pointTotalToActivate;
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerToolFinished, LbEventSys.msDataBuffer);
    }

    
            // Selection status spawns and despawns UI elements, for telegraphing to the user
    public virtual void OnStatusIdle()
    {
        SetStatus(Status.Idle);
        if (!IsRuleSet(Rules.UsesCustomUIElementHandling))
        {
            MonoSingleton<UIController>.Instance.GetHud<InGameHud>().HideSpecialInformationWidget();
        }
		GameControl.Board().LimitInputPauseForTileSelect(false);
        ResetStatus();
    }

    public virtual void OnStatusDisabled()
    {
        SetStatus(Status.Disabled);
    }

    protected virtual void OnStatusWaitingForTileSelection(string msg = "TXTID_SELECT_TILE")
    {
        SetStatus(Status.WaitingForTileSelection);
        if (!IsRuleSet(Rules.UsesCustomUIElementHandling))
        {
            bool cancellable = MonoSingleton<GameTutorial>.Instance.CanUseToolCancelButtonInActiveTutorial();
            MonoSingleton<UIController>.Instance.GetHud<InGameHud>().ShowSpecialInformationWidget(Localization.Get(msg), cancellable, InGameHud.HudLocation.Bottom);
        }
        GameControl.Board().LimitInputPauseForTileSelect(true);
    }

    protected virtual void OnStatusWaitingForTileRelease()
    {
        SetStatus(Status.WaitingForInputRelease);
    }

    protected virtual void OnStatusWaitingForPortrait()
    {
        SetStatus(Status.WaitingForPortrait);
        if (!IsRuleSet(Rules.UsesCustomUIElementHandling))
        {
            MonoSingleton<UIController>.Instance.GetHud<InGameHud>().HideSpecialInformationWidget();
        }
        if (!GameControl.GameTutorial().IsActive())
        {
            GameControl.Board().LimitInput(true);
        }

        // With no portrait built, the sequence is skipped and the use finishes at once.
        if (mPortrait == null)
        {
            OnPortraitSequenceFinish();
        }
        else
        {
            MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerToolPortraitTriggered);
            mPortrait.Show(this);
        }
    }

    protected virtual void OnStatusInProgress()
    {
        SetStatus(Status.InProgress);
    }

    protected virtual void OnStatusWaitingToFinish()
    {
        SetStatus(Status.WaitingToFinish);
    }
    
    
            // Region: ILbEventListener interface
    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data)
    {
        switch (eventID)
        {
            case LbEventID.PlayerAwardMatch:
                if( mActivateType != ActivationType.ChargeUp )
                {
                    return(false);  // bail out early, this is not a "chargable" tool
                }

                if (!IsStatus(Status.Idle))
                {
                    return(false);  // bail out early, this is not in "new animal mode"
                }

                EventTile eventTile = data.AsType<EventTile>();
                if (eventTile == null || eventTile.mGameTile == null)
                {
                    return(false);
                }

                // This tool is not for the matched tile type
                if (Tile.IsTypeSimpleMatchable(eventTile.mGameTile.mTileMatchType) && !this.activatedBy[(int)eventTile.mGameTile.mTileMatchType])
                {
                    return (false);
                }

                // Taken before points are added so the whip blast fires only on the match that
                // fills the tool. With a total of 10, 7 points and 5 matches, points clamp to 10
                // and it fires. A later match while already full does not fire it.
                bool isMaxedOut = (Mathf.Abs(mCurrentPoints - pointTotalToActivate) < 0.01f);

                MatchTracker matchTracker = GameControl.Board().mMatchTracker;
                if (matchTracker != null && matchTracker.HaveMatches())
                {
                    SetPoints(mCurrentPoints + matchTracker.matchCountTotal);
                }
                
				// temp whip tutorial backup if the proper override noting fails
				if(GetToolType() == Game.ToolType.Melee && !isMaxedOut && Mathf.Abs(mCurrentPoints - pointTotalToActivate) < 0.01f
								&& MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IsToolUnlocked(Game.ToolType.Melee))
				{
					StartCoroutine(MonoSingleton<UIController>.Instance.GetHud<InGameHud>().WhipReadyBlast(eventTile.GetEventPosition()));
				}

                // True means the event was handled, even when no matches added points.
                return (true);
        }
        return (false);
    }
    
    
            // Overrides if needed in fill-in-the-blank tools
    protected void BuildModel()
    {
        // Model
        if (ModelPrefab != null)
        {
            mModel = LbUtil.AddChild(gameObject, ModelPrefab);
            if (mModel != null)
            {
                if (mModel.GetComponent<Animation>() != null)
                {
                    mModel.GetComponent<Animation>().playAutomatically = false;
                    mModel.GetComponent<Animation>().wrapMode = WrapMode.Once;  // so replay animation can be for zero length objects, to trigger burst emitters and such
                    mModel.GetComponent<Animation>().Stop();
                }
                // The model starts hidden; Equip shows it and Unequip hides it again.
                mModel.SetActive(false);
            }
        }
    }

    protected void RemoveModel()
    {
        // Model
        if (mModel != null)
        {
            // The model is detached before DestroyImmediate, and the reference is cleared so Equip
            // and Unequip skip it afterwards.
            mModel.transform.parent = null;
            DestroyImmediate(mModel);
            mModel = null;
        }
    }

    protected virtual void BuildPortrait()
    {
        if (widgetPrefabPortrait != null)
        {
            GameObject child = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, widgetPrefabPortrait.gameObject);
            if (child != null)
            {
                Vector3 localPos = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y, -360f);
                child.transform.localPosition = localPos;
                mPortrait = child.GetComponent<ToolPortraitWidget>();
                if (mPortrait != null)
                {
                    // The portrait starts hidden and is shown only when the waiting-for-portrait
                    // state is entered.
                    mPortrait.Hide();
                }
            }
        }
    }

    protected virtual void RemovePortrait()
    {
        if (mPortrait != null)
        {
            mPortrait.transform.parent = null;
            DestroyImmediate(mPortrait.gameObject);
            mPortrait = null;
        }
    }

    private void SetPoints(float newPoints)
    {
        // Points stay within 0..pointTotalToActivate, e.g. 7 + 5 with a total of 10 gives 10.
        mCurrentPoints = Mathf.Clamp(newPoints, 0, pointTotalToActivate);
    }

    protected virtual void SpawnToolOverlayTiles(Tile.Type typeIcon)
    {
        Actor linkedActor = GetLinkedActor();
        if (linkedActor == null)
        {
            return;
        }

        GridTile skipGrid        = linkedActor.pathGridNodeCurrent;
        LbManagedArray<GridTile> gridWalkable    = GameControl.ZoneManager().SelectedZone.maWalkableGridTiles;
        TileSet.ID tileSetId;
        if (MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(typeIcon, Tile.MatchType.UNCLASSIFIED, out tileSetId))
        {
            for (int nGridIndex = gridWalkable.FirstItemIndex(); nGridIndex > -1; nGridIndex = gridWalkable.NextItemIndex(nGridIndex))
            {
                GridTile spawnGrid = gridWalkable[nGridIndex];
                // Overlay tiles skip the hero's own tile, tiles off the UI panel, and blocked
                // tiles or tiles with enemies. Nothing spawns without a linked actor or a matching
                // tile set ID.
                if (spawnGrid != null && spawnGrid != skipGrid && spawnGrid.IsVisibleInUIPanel() && spawnGrid.IsWalkableGridTile() && !spawnGrid.IsBlockedWalkableGridTile() && !GameControl.ZoneManager().AreEnemiesOnGridTile(spawnGrid))
                {
                    PropTile prop = GameControl.Board().RetrievePooledPropTile();
                    GameControl.Board().ChangeGameTile(prop, tileSetId);
                    GameControl.Board().PutGameTileOnGPos(prop, spawnGrid.mGPos, true);
                }
            }
        }
    }

    protected virtual void DespawnToolOverlayTiles()
    {
        LbManagedArray<GridTile> gridSelected = GameControl.ZoneManager().mGridSelected;
        // Only tiles in the zone's selected list are checked for an overlay tool tile.
        for (int nGridIndex = gridSelected.FirstItemIndex(); nGridIndex > -1; nGridIndex = gridSelected.NextItemIndex(nGridIndex))
        {
            GridTile grid = gridSelected[nGridIndex];
            GameTile prop = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.OverlayTool);
            if (prop != null)
            {
                prop.DespawnTile();
            }
        }
    }

    protected virtual bool IsValidGridSelection(GridTile grid)
    {
        GameTile tile = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.OverlayTool);
        // A tile can be selected only if it holds an overlay tool tile.
        return (tile != null);
    }
}
