using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/HUD/BoardPanelWidget")]
public class BoardPanelWidget : MonoBehaviour {
	protected BoardGridWidget mGridWidget;	// the actual panel widget
	[InjectLinkage("BoardFrame", 0, false)]
	private UISprite mBoardFrameSprite;
	private Transform mBoardFrameXform;
	protected float mHalfPanelWidth;
	protected float mHalfPanelHeight;
	// handles to widgets created in the inspector
	public UIGrid mUiGrid {
		get {
			if( mGridWidget != null ) {
				return mGridWidget.mUiGrid;
			}
			return null;
		}
		protected set {}
	}
	
	public UIAnchor mUiAnchor {
		get {
			if( mGridWidget != null ) {
				return mGridWidget.mUiAnchor;
			}
			return null;
		}
		protected set {}
	}
	public UIPanel mUiPanel;
	
	protected Vector4 mCachedClipRegion = new Vector4();
	protected Vector4 mCachedClipRegionCentered = new Vector4();

	// scrolling data
	protected int mSavedScrollPosColumn;
	protected int mSavedScrollPosRow;
	protected Vector3 mScrollOffset = new Vector3();
	protected Vector3 mScrollOffsetGoal = new Vector3();
	protected LbInterp mInterpOffset = new LbInterp( LbInterp.eType.kITSpring, 50.0f, 100.0f );
	private Transform mBoardXform;

	// I hate the local position math in c# - I'll use this instead
	protected Vector3 mVecResult = new Vector3();

// Public
	// get adjusted cell position - use this instead of calling LocalCoordsForGPos() (cumbersome math involved there)
	public Vector3 GetScrollAdjustedLocalPosition() {
		
		mVecResult.Set( mBoardXform.localPosition.x + mGridWidget.mUiGrid.transform.localPosition.x, 
						mBoardXform.localPosition.y + mGridWidget.mUiGrid.transform.localPosition.y, 
						0.0f );
		return mVecResult;
	}
	
	// true if a given board point is visible in current scroll position
	public bool IsPointVisible( Vector3 point ) {
		if( !LbUtil.INRANGE( point.x, -mHalfPanelWidth, mHalfPanelWidth ) ) return false;
		if( !LbUtil.INRANGE( point.y, -mHalfPanelHeight, mHalfPanelHeight ) ) return false;
		return true;
	}

	public void Init( BoardZone zoneOwner, int columns, int rows ) {
		UIUtil.InjectLinkages( this );
		mUiPanel = GetComponent<UIPanel>();
		mBoardFrameXform = mBoardFrameSprite.transform;
		mBoardXform = mUiPanel.transform;
		
		// store some settings as well as the zone that owns it
		gameObject.name = string.Format( "BoardPanelBkgrnd_{0}", zoneOwner.mZoneID.ToString() );

		// init anchoring
		mGridWidget = GetComponentInChildren<BoardGridWidget>();
		// Without a BoardGridWidget child, sizing, clipping and frame setup are skipped and the
		// half extents stay 0.
		if( mGridWidget != null ) {
			mGridWidget.Init();
			TileSet ts = LevelData.Instance.GetTileSet();
			
			// num columns is static - get total width of cells for the aschoring
			mGridWidget.mUiGrid.maxPerLine = columns;
			mGridWidget.mUiGrid.cellWidth = ts.defaultGridWidth;
			mGridWidget.mUiGrid.cellHeight = ts.defaultGridHeight;
			
			// determine the absolute screen and cell area not counting margins
			// the clip region of a UIPanel is always scaled against a dimension
			// of 2 * max cell count * width/height of cells, so we need to adjust
			// the absolute clip area accordingly
			int restrictedColumns = Mathf.Min( columns, LevelData.msMaxColumnsOnScreen );
			int restrictedRows = Mathf.Min( rows, LevelData.msMaxRowsOnScreen );
			// Visible area is capped at the on-screen column and row limits, plus 8 units of
			// margin. Example: 64-unit cells, 10 columns, max 8 on screen: 8 * 64 + 8 = 520.
			mCachedClipRegion.Set( 0.0f, 0.0f, (mGridWidget.mUiGrid.cellWidth * restrictedColumns) + 8.0f, 
				(mGridWidget.mUiGrid.cellHeight * restrictedRows) + 8.0f );
			// Vector4 is a struct, so this copy keeps the unscrolled clip region; later edits to
			// mCachedClipRegion.x/y do not change it.
			mCachedClipRegionCentered = mCachedClipRegion;
			mUiPanel.baseClipRegion = mCachedClipRegion;
			// 10 units of slack past the clip edge. With a 520 clip width this gives 270, so x in
			// about [-270, 270] counts as visible.
			mHalfPanelWidth = 10.0f + ( 0.5f * mCachedClipRegion.z );
			mHalfPanelHeight = 10.0f + ( 0.5f * mCachedClipRegion.w );

			// set up the anchoring
			float anchorLeft = ( ( ts.defaultGridWidth + 8.0f ) * 0.5f ) / mCachedClipRegion.z;
			float anchorTop = ( ( ts.defaultGridHeight + 8.0f ) * 0.5f ) / mCachedClipRegion.w;
			mGridWidget.mUiAnchor.relativeOffset.Set( anchorLeft, -anchorTop );
			mGridWidget.mUiAnchor.runOnlyOnce = true;
			
			// now sync the board frame sprite
			Vector3 pos = mBoardFrameXform.localPosition;
			pos.x = 0.0f;
			pos.y = 0.0f;
			mBoardFrameXform.localPosition = pos;
			mBoardFrameSprite.width = Mathf.RoundToInt( mCachedClipRegionCentered.z );
			mBoardFrameSprite.height = Mathf.RoundToInt( mCachedClipRegionCentered.w );
			mBoardFrameSprite.MarkAsChanged();
		}
		
		// init scrolling position to 0, 0
		mSavedScrollPosColumn = 0;
		mSavedScrollPosRow = 0;
	}
	
	public void Deinit() {
		// Widgets must be non-static again and the panel dirtied before the board is torn down or
		// moved.
		mUiPanel.widgetsAreStatic = false;
		mUiPanel.SetDirty();
	}
	
	public void FinalizePanel() {
		mUiPanel.widgetsAreStatic = true;
	}
	
	public void Activate() {
		gameObject.SetActive( true );
		RestoreScrollPos();
		// The shared board panel always gets the unscrolled clip region, and it is set after the
		// scroll is restored.
		UIController.Instance.BoardPanel.baseClipRegion = mCachedClipRegionCentered;
	}
	
	public void Deactivate() {
		// Save before deactivating so that Activate can restore the same view.
		SaveScrollPos();
		gameObject.SetActive( false );
	}

	public void ResetScrollPos( int ColumnInit, int RowInit ) {
		mSavedScrollPosColumn = ColumnInit;
		mSavedScrollPosRow = RowInit;
		
		// LevelData must be set before the offset is computed, because GetScrollPosInWorldCoords
		// reads the LevelData scroll position.
		LevelData.Instance.ScrollPosColumn = ColumnInit;
		LevelData.Instance.ScrollPosRow = RowInit;
		mScrollOffset = GetScrollPosInWorldCoords( LevelData.Instance.ScrollPosColumn, LevelData.Instance.ScrollPosRow );
		ApplyScrollOffset();
	}

	// Reset the scroll position during the board load process.
	// This function will ensure that the gridpos is visible, by setting the scroll position 
	// to multiples of LevelData.msMaxColumnsOnScreen
	public void ResetScrollPosToShowGPos( GridPos gpos ) {
		// we know that we're in screen coords at level init
		int columnInit = ( gpos.mCol / LevelData.msMaxColumnsOnScreen ) * LevelData.msMaxColumnsOnScreen;
		int rowInit = ( gpos.mRow / LevelData.msMaxRowsOnScreen ) * LevelData.msMaxRowsOnScreen;
		ResetScrollPos( columnInit, rowInit );
	}

	public void SaveScrollPos() {
		mSavedScrollPosColumn = LevelData.Instance.ScrollPosColumn;
		mSavedScrollPosRow = LevelData.Instance.ScrollPosRow;
	}
	
	public void RestoreScrollPos() {
		LevelData.Instance.ScrollPosColumn = mSavedScrollPosColumn;
		LevelData.Instance.ScrollPosRow = mSavedScrollPosRow;
		mScrollOffset = GetScrollPosInWorldCoords( LevelData.Instance.ScrollPosColumn, LevelData.Instance.ScrollPosRow );
		ApplyScrollOffset();
	}
	
	// attempt to begin a scroll to a new gridpos based on specified column and row.
	// 
	// returns true if the scroll is executed, false if the goal is invalid
	public bool ScrollPanelBegin( int ColumnGoal, int RowGoal ) {
		if( LevelData.Instance.ScrollingGoalIsValid( ColumnGoal, RowGoal ) ) {
			LevelData.Instance.ScrollPosColumn = ColumnGoal;
			LevelData.Instance.ScrollPosRow = RowGoal;
			
			// This only sets the goal. ScrollPanel must then run each frame to move toward it.
			mInterpOffset.Set( LbInterp.eType.kITSpring, GameControl.Board().BoardScrollSpeed, 2.0f );
			mScrollOffsetGoal = GetScrollPosInWorldCoords( LevelData.Instance.ScrollPosColumn, LevelData.Instance.ScrollPosRow );
			
			return true;
		}
		return false;
	}
	
	public bool ScrollPanel() {
		bool ret = mInterpOffset.AsVector( mScrollOffset, mScrollOffsetGoal, Time.smoothDeltaTime, out mScrollOffset );
		ApplyScrollOffset();
		return ret;
	}
	
	public void ScrollPanelEnd() {
	}

	private void Start() {
	}
	
	private void Update() {
	}
// Protected
	// calc the scrolling offset needed to show a column and row as viewing area's top-left cell
	protected Vector3 GetScrollPosInWorldCoords( int Column, int Row ) {
		TileSet ts = LevelData.Instance.GetTileSet();
		
		// The board moves left as the column grows and up as the row grows. Example: 64x64 cells
		// at column 3, row 2 give (-192, 128, 1).
		mVecResult.Set( -ts.defaultGridWidth * LevelData.Instance.ScrollPosColumn,
			ts.defaultGridHeight * LevelData.Instance.ScrollPosRow, 1.0f );
		
		return mVecResult;
	}
	
	// slides the panel with the scroll data while also adjusting the clipping bounds accordingly
	protected void ApplyScrollOffset() {
		mBoardXform.localPosition = mScrollOffset;
		
		// update clip region
		mCachedClipRegion.x = -mScrollOffset.x;
		mCachedClipRegion.y = -mScrollOffset.y;
		mUiPanel.baseClipRegion = mCachedClipRegion;
		Vector3 newPos;
		// The frame is counter-moved so it stays in place on screen, and it keeps its own z.
		newPos.x = -mBoardXform.localPosition.x;
		newPos.y = -mBoardXform.localPosition.y;
		newPos.z = mBoardFrameXform.localPosition.z;
		mBoardFrameXform.localPosition = newPos;
		mBoardFrameSprite.MarkAsChanged();
	}
}
