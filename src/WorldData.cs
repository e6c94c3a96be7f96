/*
 * Serializable world record holding its levels, unlock state and completion percentage, plus two
 * colors reachable only through get/set pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WorldData {
    public int indexId;
    public string name;
    public string note;
    public bool isUnlocked;
    public List<LevelData> levels;
    public float percentComplete;

    //store in game converted colors.
    Color colorFirstConverted;
    Color colorSecondConverted;

    #region getters/setters
    /// <summary>
    /// Because these colors are private and unmarked, Unity's and Newtonsoft's default
    /// serialization skip them, so loaded data lacks them until they are set.
    /// </summary>
    public Color getColorFirstConverted()
    {
        return colorFirstConverted;
    }
    public void setColorFirstConverted(Color color)
    {
        colorFirstConverted = color;
    }

    public Color getColorSecondConverted()
    {
        return colorSecondConverted;
    }
    public void setColorSecondConverted(Color color)
    {
        colorSecondConverted = color;
    }
    #endregion
}
