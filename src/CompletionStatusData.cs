/*
 * Saved progress holding the last played world and level, plus per-level completion flags that
 * start as an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CompletionStatusData {
    public int lastPlayedWorldIndex;
    public int lastPlayedLevelIndex;
    public List<bool> levels = new List<bool>();
}
