/*
 * Holds a tile's id, integer grid coordinates and float center point; the only constructor sets
 * all five, and every property stays writable afterward.
 */
using System;
using UnityEngine;

[Serializable]
public class GridTileData {

    public GridTileData(int id, int gridX, int gridY, float centerX, float centerY)
    {
        Id = id;
        GridX = gridX;
        GridY = gridY;
        CenterX = centerX;
        CenterY = centerY;
    }

    public int Id { get; set; }
    public int GridX { get; set; }
    public int GridY { get; set; }
    public float CenterX { get; set; }
    public float CenterY { get; set; }
}
