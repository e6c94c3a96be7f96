/*
 * Represents one board cell as either a lettered cube or an invisible collider marker, keeping its
 * TileData and fixed grid cell. The board calls UpdateData after instantiating, then Raise, Lower,
 * Lock or Interlock as drags start and end. Trigger callbacks record an overlapping object with
 * exactly this tile's name, which the board reads through GetColliderMatch. Lock and Interlock
 * write the new state into the TileData object given to UpdateData.
 */
using System;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;

public class Tile : MonoBehaviour
{
	[SerializeField] private TextMeshPro textMesh;
	[SerializeField] private Material materialUnlockedOrInterlocked;
	[SerializeField] private Material materialLocked;
	[SerializeField] private Material materialLockedSides;
	[SerializeField] private GameObject tileCube;

	TileData modelTile;
	GridTileData modelGridTile;
	float defaultZ;
	Collider colliderMatch;
	Material[] materials;

	public void Start()
	{
		// These are the assigned material assets, so the color change reaches every renderer that
		// uses them.
		materialLocked.color = DataManager.Instance.CurrentWorld.getColorFirstConverted();
		materialLockedSides.color = DataManager.Instance.CurrentWorld.getColorSecondConverted();
		Signals.OnSelectLevel += OnSelectLevel;
	}

	void OnTriggerEnter(Collider other) 
	{
		// The name built in UpdateData joins letter and grid center, so a match needs both to be
		// equal.
		if (modelTile.GetIsCollider() && this.name.Equals(other.name))
		{
			// Note these should match with each other's name.
			colliderMatch = other;
		}
	}

	void OnTriggerExit(Collider other) 
	{
		if (modelTile.GetIsCollider() && this.name.Equals(other.name))
		{
			colliderMatch = null;
		}
	}

	public TileData GetTileData()
	{
		return modelTile;
	}

	public Collider GetColliderMatch()
	{
		return colliderMatch;
	}

	public void UpdateData(TileData tileData, GridTileData gridTileData)
	{
		modelTile = tileData;
		modelGridTile = gridTileData;
		this.name = modelTile.letter + " (" + modelGridTile.CenterX + ", " + modelGridTile.CenterY + ")";

		var isCollider = modelTile.GetIsCollider ();
		// Collider tiles hide cube and letter, so they skip text and color setup.
		tileCube.GetComponent<Renderer>().enabled = !isCollider;
		textMesh.gameObject.GetComponent<Renderer>().enabled = !isCollider;
		if (!isCollider)
		{
			UpdateText();
			UpdateColor();
		}
		UpdateZ();
	}

	public void UpdateText()
	{
		textMesh.text = modelTile.letter;
	}

	public void UpdateColor()
	{
		// Renderer.materials returns a copy, so changes apply only once the array is assigned
		// back.
		materials = tileCube.GetComponent<Renderer>().materials;
		if (modelTile.state == TileData.TileState.Locked || modelTile.state == TileData.TileState.ColliderLocked)
		{
			materials[0] = materialLocked;
			materials[1] = materialLockedSides;
		}
		else
		{
			materials[0] = materialUnlockedOrInterlocked;
			materials[1] = materialUnlockedOrInterlocked;
		}
		tileCube.GetComponent<Renderer>().materials = materials;
	}

	/// <summary>
	/// Only Locked gives -1; every other state, ColliderLocked and Interlocked included, rests at
	/// -1.5, where Lower returns.
	/// </summary>
	public void UpdateZ()
	{
		// This will consider the tile offset depth after touch.
		defaultZ = modelTile.state == TileData.TileState.Locked ? GameBoard.Z_POSITION_LOCKED : GameBoard.Z_POSITION_UNLOCKED;
		gameObject.transform.position = new Vector3(transform.position.x, transform.position.y, defaultZ);
	}

	public void Raise()
	{
		// Prepare for panning.
		transform.ZKpositionTo (new Vector3(transform.position.x, transform.position.y, GameBoard.Z_POSITION_PANNING), Constants.TRANSITION_DOT_1).setEaseType(EaseType.BackOut).start();
	}

	public void Lower()
	{
		// Restore the tile to its default height after panning.
		transform.ZKpositionTo (new Vector3(transform.position.x, transform.position.y, defaultZ), Constants.TRANSITION_DOT_3).setEaseType(EaseType.BackOut).start();
	}

	/// <summary>
	/// Non-collider tiles also recolor, mark themselves complete and raise TileLocked only if
	/// DataManager does not already list their uniqueId as locked.
	/// </summary>
	public void Lock()
	{
		// Animate position back to initial grid position and depth state.
		transform.ZKpositionTo (
			new Vector3(modelGridTile.CenterX, modelGridTile.CenterY, GameBoard.Z_POSITION_LOCKED),
			Constants.TRANSITION_DOT_3).setEaseType(EaseType.BackOut).start();

		// Update the model and tile appearance.
		modelTile.state = modelTile.GetIsCollider() ? TileData.TileState.ColliderLocked : TileData.TileState.Locked;
		if (!modelTile.GetIsCollider())
		{
			UpdateColor ();
			modelTile.isComplete = true;
			if (!DataManager.Instance.IsTileLockedAlready(modelTile.uniqueId))
			{
				Signals.TileLocked ();
			}
		}
	}

	/// <summary>
	/// The board passes main tile minus collider position: a tile at (4, 5) with offset (-0.2,
	/// -0.1) moves to (4.2, 5.1), and z rises by |-1 + 0.5| = 0.5.
	/// </summary>
	public void Interlock(Vector2 offset)
	{
		// Move position to proper interlocking state.
		transform.position += new Vector3(-offset.x, -offset.y, Mathf.Abs(GameBoard.Z_POSITION_LOCKED + 0.5f));

		// Update state maintaining the interlocked flag for later.
		modelTile.state = modelTile.GetIsCollider() ? TileData.TileState.ColliderInterlocked : TileData.TileState.Interlocked;
	}

	#region EVENT HANDLERS

	// We want to recolor on new level select, but not the grid tile aspects.
	void OnSelectLevel()
	{
		// Wait for transition first.
		ActionTask.afterDelay(Constants.TRANSITION_1, this, task =>
			{
				// Only the locked face color is refreshed here; the sides color keeps the value
				// set in Start.
				materialLocked.color = DataManager.Instance.CurrentWorld.getColorFirstConverted();
			});
	}

	#endregion
}
