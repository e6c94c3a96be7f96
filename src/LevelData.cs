/*
 * Serializable level holding its name, number, completion flag, pieces and the ids of pieces
 * locked at the start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelData {
    public string name;
    public List<int> startingLockedPieceIds;
    public List<PieceData> pieces;
    public int levelNumber;
    public bool isComplete;
}
