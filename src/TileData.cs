using UnityEngine;
using System;

[Serializable]
public class TileData {

    /// <summary>
    /// Newtonsoft writes enum values as numbers by default, so reordering or inserting members
    /// changes what saved states mean.
    /// </summary>
    [Serializable]
    public enum TileState
    {
        Unlocked,
        Interlocked,
        Locked,
        ColliderLocked,
        ColliderInterlocked,
        ColliderUnlocked
    }

    //The letter to appear on the tile.
    public string letter;

    //x is the x as seen by the player.
    //y is the y as seen by the player.
    public int x;
    public int y;
    public TileState state;
    public bool isComplete;
    public int uniqueId;

    public bool GetIsCollider()
    {
        return state == TileState.ColliderLocked ||
            state == TileState.ColliderUnlocked ||
            state == TileState.ColliderInterlocked;
    }
}
