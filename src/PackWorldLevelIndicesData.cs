/*
 * Serializable triple of pack, world and level indices; the parameterless constructor leaves all
 * three at 0, and the other assigns them in p, w, l order.
 */
using System;

[Serializable]
public class PackWorldLevelIndicesData {

    public int packIndex;
    public int worldIndex;
    public int levelIndex;

    #region constructors
    public PackWorldLevelIndicesData()
    {
    }

    public PackWorldLevelIndicesData(int p, int w, int l)
    {
        packIndex = p;
        worldIndex = w;
        levelIndex = l;
    }
    #endregion
}
