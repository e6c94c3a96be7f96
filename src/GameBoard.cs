using System;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

/// <summary>
/// Builds the grid lookup, spawns each level's pieces as tile groups, drives dragging, and decides
/// lock, interlock or drop when a drag ends.
/// </summary>
public class GameBoard : MonoBehaviour
{
	/// <summary>
	/// A 13 x 20 grid; GRID_COUNT_ROWS_OFF_SCREEN is how far tiles slide in from below and out
	/// above.
	/// </summary>
	public const int GRID_COUNT_COLUMNS = 13;
	public const int GRID_COUNT_ROWS = 20;
	public const int GRID_COUNT_ROWS_OFF_SCREEN = 25;

	/// <summary>
	/// Panning tiles sit furthest along negative Z, unlocked ones next and locked ones least, so a
	/// dragged piece stays in front.
	/// </summary>
	public const float Z_POSITION_LOCKED = -1.0f;
	public const float Z_POSITION_UNLOCKED = -1.5f;
	public const float Z_POSITION_PANNING = -2.0f;

	[SerializeField] private GameObject prefabTile;
	[SerializeField] private GameObject panWrapper;
	[SerializeField] private float panValue = 30.0f;
	[SerializeField] private float panPadding = 5.0f;

	/// <summary>
	/// Tiles enter turned -180 about Y and ease to 0, then leave easing to 180.
	/// </summary>
	Quaternion ROTATION_PRE_OFFSET = Quaternion.Euler(0, -180, 0);
	Quaternion ROTATION_NORMAL = Quaternion.Euler(0, 0, 0);
	Quaternion ROTATION_POST_OFFSET = Quaternion.Euler(0, 180, 0);

	Dictionary<string, GridTileData> gridTileDataDictionary;
	List<GameObject> gameTiles;
	List<List<Tile>> gameTileGroups;
	List<Tile> gameTilesMatch;
	GameTilesShuffler gameTilesShuffler;

	public void Awake()
	{
		Signals.OnSelectLevel += OnSelectLevel;

		Signals.OnGameBoardTouchDownChanged += OnGameBoardTouchDownChanged;
		Signals.OnGameBoardTouchUpChanged += OnGameBoardTouchUpChanged;
		Signals.OnGameBoardTouchPanMoveChanged += OnGameBoardTouchPanMoveChanged;
		Signals.OnGameBoardTouchPanEndChanged += OnGameBoardTouchPanEndChanged;
	}

	public void Start()
	{
		initGameBoard();
		updateTiles(true);
	}

	void initGameBoard()
	{
		int id = 1;

		gridTileDataDictionary = new Dictionary<string, GridTileData>();
		for (var c = 0; c < GRID_COUNT_COLUMNS; c++)
		{
			for (var r = 0; r < GRID_COUNT_ROWS; r++)
			{
				// Keys are 1-based "column-row", e.g. "3-7"; lookups in updateTilesAdd must use
				// the same format.
				var pair = (c + 1) + "-" + (r + 1);
				// The final argument flips rows: r = 0 gives 20 and r = 19 gives 1.
				gridTileDataDictionary.Add(pair, new GridTileData(id, c + 1, r + 1, c + 1, GRID_COUNT_ROWS - r));
				id++;
			}
		}

		gameTiles = new List<GameObject>();
		gameTileGroups = new List<List<Tile>>();

		// Integer division happens before the float conversion: 1080 / 13 gives 83 and 1920 / 20
		// gives 96, so panValue = (83 + 96) / 2 - 5 = 84.5, replacing the serialized value.
		float screenPixelsToGridUnitWidth = Screen.width / GRID_COUNT_COLUMNS;
		float screenPixelsToGridUnitHeight = Screen.height / GRID_COUNT_ROWS;
		panValue = (screenPixelsToGridUnitWidth + screenPixelsToGridUnitHeight) / 2.0f - panPadding;

		gameTilesShuffler = new GameTilesShuffler();
	}

	void updateTiles(bool isInitialUpdate)
	{
		// On a level change this is read before removal clears gameTiles, so replacing tiles uses
		// the full TRANSITION_1.
		var transitionTime = (gameTiles.Count > 0) ? Constants.TRANSITION_1 : Constants.TRANSITION_DOT_1; // Let level init go quick.

		if (!isInitialUpdate)
		{
			updateTilesRemove(transitionTime);
		}

		// The lists are cleared at transitionTime and this runs 0.1 later; if it ran first, the
		// new tiles would be cleared.
		ActionTask.afterDelay(transitionTime + 0.1f, this, task => // Allow some overlap with tile removal.
			{
				updateTilesAdd();
				// Shuffling comes before posTarget is read, so the shuffled spots become the
				// slide-in targets.
				gameTilesShuffler.Shuffle(gameTileGroups);

				// Swoosh them into place!
				var transitionInTime = transitionTime;
				for (int i = 0; i < gameTiles.Count; i++)
				{
					var go = gameTiles[i];
					var goTransform = go.transform;

					var posTarget = goTransform.position;
					var posStart = new Vector3(posTarget.x, posTarget.y - GRID_COUNT_ROWS_OFF_SCREEN, posTarget.z);
					goTransform.position = posStart;

					goTransform.rotation *= ROTATION_PRE_OFFSET;
					goTransform.ZKrotationTo(ROTATION_NORMAL, transitionInTime).setEaseType(EaseType.QuintOut).start();
					goTransform.ZKpositionTo(posTarget, transitionInTime).setEaseType(EaseType.QuintOut).start();
				}

				// Fires once the tweens start, not when they finish.
				Signals.TilesTransitionIn();
			});
	}

	void updateTilesRemove(float transitionTime)
	{
		// Swoosh them off screen!
		if (gameTiles.Count > 0)
		{
			var transitionOutTime = transitionTime;
			for (int i = 0; i < gameTiles.Count; i++)
			{
				var go = gameTiles[i];
                var goTransform = go.transform;

                var posStart = goTransform.position;
				goTransform.ZKrotationTo(ROTATION_POST_OFFSET, transitionOutTime).setEaseType(EaseType.QuintIn).start();
				// The GameObject travels as the tween context so the completion handler can
				// destroy it.
				goTransform.ZKpositionTo(new Vector3(posStart.x, posStart.y + GRID_COUNT_ROWS_OFF_SCREEN, posStart.z), transitionOutTime)
					.setContext(go)
					.setCompletionHandler(tween =>
						{
							var go2 = (GameObject)tween.context;
							Destroy(go2);
						})
					.setEaseType(EaseType.QuintIn).start();
			}
			Signals.TilesTransitionOut();
		}

		// Remove old ones after a little delay.
		ActionTask.afterDelay(transitionTime, this, task =>
			{
				gameTiles.Clear();
				gameTileGroups.Clear();
			});
	}

	void updateTilesAdd()
	{
		// Add new new ones.
		GameObject newTile;
		TileData td;
		GridTileData gtd;
		// Each piece becomes one group holding its letter tiles and its collider tiles.
		foreach (PieceData pieceData in DataManager.Instance.CurrentLevel.pieces)
		{
			List<Tile> tileGroup = new List<Tile>();

			// Create tiles.
			foreach (TileData tileData in pieceData.tiles)
			{
				// Tiles outside the 13 x 20 grid are skipped without error.
				if (gridTileDataDictionary.TryGetValue(tileData.x + "-" + tileData.y, out gtd) == true)
				{
					// Create the new tile object.
					newTile = (GameObject)Instantiate(prefabTile, new Vector3(gtd.CenterX, gtd.CenterY, Z_POSITION_LOCKED), Quaternion.identity);
					newTile.tag = "TileLetter";

					// Set the desired starting state.
					tileData.state = TileData.TileState.Unlocked;
					foreach(int i in DataManager.Instance.CurrentLevel.startingLockedPieceIds)
					{
						if (i == pieceData.id)
						{
                            tileData.state = TileData.TileState.Locked;
							break;
						}
					}

					// Finalize the tile.
					newTile.GetComponent<Tile>().UpdateData(tileData, gtd);
					gameTiles.Add(newTile);
					tileGroup.Add(newTile.GetComponent<Tile>());
				}
			}

			// Create colliders.
			foreach (ColliderData colliderData in pieceData.colliders)
			{
				if (gridTileDataDictionary.TryGetValue(colliderData.x + "-" + colliderData.y, out gtd) == true)
				{
					// Create the new tile object.
					newTile = (GameObject)Instantiate(prefabTile, new Vector3(gtd.CenterX, gtd.CenterY, Z_POSITION_LOCKED), Quaternion.identity);
					newTile.tag = "TileCollider";

					// Set the initial data for the tile as a collider.
					td = new TileData();
					// The collider's name becomes the piece id plus its grid centre, and Tile
					// matches triggers by name.
					td.letter = colliderData.id + "";
					td.state = TileData.TileState.ColliderUnlocked;

					// Finalize the tile.
					foreach (int i in DataManager.Instance.CurrentLevel.startingLockedPieceIds)
					{
						if (i == pieceData.id)
						{
							td.state = TileData.TileState.ColliderLocked;
							break;
						}
					}
					newTile.GetComponent<Tile>().UpdateData(td, gtd);
					gameTiles.Add(newTile);
					tileGroup.Add(newTile.GetComponent<Tile>());
				}
			}

			// Note the tile group for future shuffle.
			gameTileGroups.Add(tileGroup);
		}
	}

	/// <summary>
	/// Appends the dragged group (the one holding gameTilesMatch[0]) to the group of the touched
	/// collider tile. gameTilesMatch must be non-empty and its first tile must be in
	/// gameTileGroups.
	/// </summary>
	void mergeTileGroups(Collider colliderMatch)
	{
		List<Tile> gameTileGroupFrom = null;
		List<Tile> gameTileGroupTo = null;
		List<Tile> gameTileGroupSave;

		// Grab the tile group of the interlocking tile.
		var tile1 = gameTilesMatch[0];
		var tile2 = colliderMatch.gameObject.GetComponent<Tile>();

		int indexFrom = 0;
		foreach (List<Tile> tileGroup in gameTileGroups)
		{
			foreach (Tile tile in tileGroup)
			{
				if (tile == tile1)
				{
					gameTileGroupFrom = tileGroup;
					break;
				}
			}
			if (gameTileGroupFrom != null)
				break;
			indexFrom++;
		}
		gameTileGroupSave = gameTileGroups[indexFrom];
		// Removed before the second search so the dragged group cannot match itself.
		gameTileGroups.RemoveAt(indexFrom);

		// Grab the tile group of clicked tile.
		foreach (List<Tile> tileGroup in gameTileGroups)
		{
			foreach (Tile tile in tileGroup)
			{
				if (tile == tile2)
				{
					gameTileGroupTo = tileGroup;
					break;
				}
			}
			if (gameTileGroupTo != null)
				break;
		}

		// Merge the tile groups.
		if (gameTileGroupFrom != null && gameTileGroupTo != null)
			gameTileGroupTo.AddRange(gameTileGroupFrom);
		else
			gameTileGroups.Add(gameTileGroupSave);
	}

	/// <summary>
	/// gameTilesMatch becomes the group holding the tile, or null when that tile is Locked or
	/// ColliderLocked. Interlocked tiles can still be dragged.
	/// </summary>
	void preparePanning(GameObject tileGo)
	{
		// Set the tiles to be moved around if there are any and its not a locked spread.
		var tile = tileGo.GetComponent<Tile>();
		gameTilesMatch = null;
		TileData.TileState state;
		foreach (List<Tile> tileGroup in gameTileGroups)
		{
			foreach (Tile tg in tileGroup)
			{
				state = tg.GetTileData().state;
				if (tg == tile && state != TileData.TileState.Locked && state != TileData.TileState.ColliderLocked)
				{
					gameTilesMatch = tileGroup;
					break;
				}				
			}
			if (gameTilesMatch != null)
				break;
		}
	}

	/// <summary>
	/// Complete only when every tile in every group is Locked or ColliderLocked. With no tiles at
	/// all, the level never completes.
	/// </summary>
	void checkForLevelCompletion()
	{
		// Go through every tile piece to see if there are unlocked pieces remaining.
		var levelIsComplete = false;
		TileData.TileState state;
		foreach (List<Tile> tileGroup in gameTileGroups)
		{
			foreach (Tile tg in tileGroup)
			{
				state = tg.GetTileData().state;
				if (state == TileData.TileState.Locked || state == TileData.TileState.ColliderLocked)
					levelIsComplete = true;
				else
				{
					levelIsComplete = false;
					break;
				}
			}
			if (levelIsComplete == false)
				break;
		}

		if (levelIsComplete)
		{
			DataManager.Instance.CurrentLevel.isComplete = true;
			Signals.LevelComplete();
		}
	}

	#region EVENT HANDLERS

	void OnSelectLevel()
	{
		updateTiles(false);
	}

	void OnGameBoardTouchDownChanged(TKAnyTouchRecognizer anyTouch)
	{
		// Find tiles to move around based on the tile at the touch point (if any).
		Ray cameraToPointRay = Camera.main.ScreenPointToRay(new Vector3(anyTouch.touchLocation().x, anyTouch.touchLocation().y));
		RaycastHit tileColliderHit;
		Physics.Raycast(cameraToPointRay, out tileColliderHit);

		// Note the tiles that we want to pan.
		var shouldUpdateTilePieceMatches = false;
		// A drag starts only when panWrapper is empty, so a second touch can neither replace
		// nor add a group mid-drag.
		if (tileColliderHit.collider != null && panWrapper.transform.childCount == 0)
		{
			preparePanning(tileColliderHit.collider.gameObject);
			if (gameTilesMatch != null && gameTilesMatch.Count > 0)
			{
				foreach (Tile tile in gameTilesMatch)
				{
					// Z-Pos them up!
					tile.transform.parent = panWrapper.transform;
					tile.Raise();
				}
				shouldUpdateTilePieceMatches = true;
			}

			if (shouldUpdateTilePieceMatches)
				Signals.TilePieceRaised();
		}
	}

	void OnGameBoardTouchUpChanged(TKAnyTouchRecognizer anyTouch)
	{
		// We want to let go of the pan even if the mouse/finger up happens outside of the collider.
		OnGameBoardTouchPanEndChanged(null);
	}

	void OnGameBoardTouchPanMoveChanged(TKPanRecognizer panTouch)
	{
		// Drag the pieces around.
		if (gameTilesMatch != null && gameTilesMatch.Count > 0)
			panWrapper.transform.position +=  new Vector3(panTouch.deltaTranslation.x, panTouch.deltaTranslation.y) / panValue;
	}

	void OnGameBoardTouchPanEndChanged(TKPanRecognizer panTouch)
	{
		// Refresh the hit stack.
		if (panWrapper.transform.childCount > 0)
		{
			var interlockOffset = Vector2.one;

			// Detect if there is a collider and update tile states.
			Collider colliderMatch = null;
			var tilesMatchState = TileData.TileState.ColliderUnlocked;
			// Only the first collider tile with a match decides the outcome; the loop breaks
			// there.
			foreach (Tile tile in gameTilesMatch)
			{
				var tileData = tile.GetTileData();
				if (tileData.GetIsCollider())
				{
					// Set the state here while we are inspecting.
					colliderMatch = tile.GetColliderMatch();
					if (colliderMatch != null)
					{
						var stateMain = tileData.state;
						var stateCollider = colliderMatch.gameObject.GetComponent<Tile>().GetTileData().state;

						// Both unlocked means interlock. Both locked or both interlocked keeps
						// ColliderUnlocked, so tiles just lower. One locked means lock. Anything
						// else means interlock.
						if (stateMain == TileData.TileState.ColliderUnlocked && stateCollider == TileData.TileState.ColliderUnlocked)
						{
							tilesMatchState = TileData.TileState.ColliderInterlocked;
						}
						else if (stateMain == TileData.TileState.ColliderLocked && stateCollider == TileData.TileState.ColliderLocked)
						{
						}
						else if(stateMain == TileData.TileState.ColliderInterlocked && stateCollider == TileData.TileState.ColliderInterlocked)
						{
						}
						else if (stateMain == TileData.TileState.ColliderLocked || stateCollider == TileData.TileState.ColliderLocked)
						{
							tilesMatchState = TileData.TileState.ColliderLocked;
						}
						else
						{
							tilesMatchState = TileData.TileState.ColliderInterlocked;
						}

						if (tilesMatchState == TileData.TileState.ColliderInterlocked)
						{
							var posMain = (Vector2)tile.transform.position;
							var posCollider = (Vector2)colliderMatch.gameObject.transform.position;
							// Dragged minus target: (4.3, 7.8) against (4, 8) gives (0.3, -0.2).
							// Interlock subtracts it, so the tile lands on the target.
							interlockOffset = new Vector2(posMain.x - posCollider.x, posMain.y - posCollider.y);
						}
						break;
					}
				}
			}

			// We need to go through all tiles twice. Once to check if any colliders exist to
			// set the tile's state properly. The second is to actually do the updates.
			foreach (Tile tile in gameTilesMatch)
			{
				if (colliderMatch != null)
				{
					if (tilesMatchState == TileData.TileState.ColliderLocked)
					{
						colliderMatch.gameObject.GetComponent<Tile>().Lock();
						tile.Lock();
					}
					else if (tilesMatchState == TileData.TileState.ColliderInterlocked)
					{
						colliderMatch.gameObject.GetComponent<Tile>().Interlock(interlockOffset);
						tile.Interlock(interlockOffset);
					}
					else
					{
						tile.Lower();
					}
				}
				else
				{
					tile.Lower();
				}
			}

			// Only play the sound cue once... and update collected interlocked pieces grouping.
			if (colliderMatch != null)
			{
				if (tilesMatchState == TileData.TileState.ColliderLocked)
				{
					colliderMatch.gameObject.GetComponent<Tile>().Lock();
					Signals.TilePieceLocked();
				}
				else if (tilesMatchState == TileData.TileState.ColliderInterlocked)
				{
					colliderMatch.gameObject.GetComponent<Tile>().Interlock(interlockOffset);
					Signals.TilePieceInterlocked();
				}
				else
				{
					Signals.TilePieceLowered();
				}
			}
			else
			{
				Signals.TilePieceLowered();
			}

			// Mutate the tile groups if necessary... if tiles interlocked with colliders...
			if (colliderMatch != null && tilesMatchState == TileData.TileState.ColliderInterlocked)
			{
				// Must run before gameTilesMatch is cleared, because mergeTileGroups reads
				// gameTilesMatch[0].
				mergeTileGroups(colliderMatch);
			}

			// Detach the tiles.
			panWrapper.transform.DetachChildren();
			gameTilesMatch = null;

			// Runs after all states above are set.
			checkForLevelCompletion();
		}
	}

	#endregion
}

/// <summary>
/// Moves each group not in the Locked state by one random whole-cell offset, keeping every tile
/// inside the board margins.
/// </summary>
public class GameTilesShuffler
{
	float offsetX;
	float offsetY;
	int rangeX = 6;
	int rangeY = 10;

	public GameTilesShuffler()
	{
	}

	public void Shuffle(List<List<Tile>> gameTileGroups)
	{
		foreach (List<Tile> tileGroup in gameTileGroups)
		{
			// Skip locked pieces.
			var isLockedTileGroup = tileGroup[0].GetComponent<Tile>().GetTileData().state == TileData.TileState.Locked;
			if (isLockedTileGroup)
				continue;

			// Update pieces with new offsets.
			calcOffsets();
			placeTiles(tileGroup);
		}
	}

	void calcOffsets()
	{
		// The int overload excludes the max, so X falls in -6..5 and Y in -10..9.
		offsetX = UnityEngine.Random.Range (-rangeX, rangeX);
		offsetY = UnityEngine.Random.Range (-rangeY, rangeY);
		// Re-rolls until both axes are non-zero, so every shuffled group moves on both axes.
		if (offsetX == 0.0f || offsetY == 0.0f)
			calcOffsets ();
	}

	void placeTiles(List<Tile> tileGroup)
	{
		var isOutsideBounds = false;
		float newX;
		float newY;
		foreach (Tile tile in tileGroup)
		{
			newX = tile.transform.position.x + offsetX;
			newY = tile.transform.position.y + offsetY;
			// The allowed box is x 2..12 and y 2..19. Each group must fit it at some offset, or
			// the retry never ends.
			isOutsideBounds = newX < 2 || newX > (GameBoard.GRID_COUNT_COLUMNS - 1) || newY < 2 || newY > (GameBoard.GRID_COUNT_ROWS - 1);
			if (isOutsideBounds)
				break;
		}

		if (isOutsideBounds)
		{
			calcOffsets();
			placeTiles(tileGroup);
		}
		else
		{
			foreach (Tile tile in tileGroup)
			{
				tile.transform.position += new Vector3 (offsetX, offsetY);
			}
		}
	}
}
