/*
 * Serializable piece made of an id plus the tiles and colliders that form it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PieceData {
    public int id;
    public List<TileData> tiles;
    public List<ColliderData> colliders;
}
