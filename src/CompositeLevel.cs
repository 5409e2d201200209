using System;

/// <summary>
/// Represents a composite level
/// </summary>
[Serializable]
public class CompositeLevel
{
	//holds the levels for composite levels
	//the levels of a complex level are referenced by the prefab index
    public int[] levelsNums;

    /// <summary>
    /// constructs a level with the prefab indexes
    /// </summary>
    /// <param name="levelsNums">the prefab indexes of the complex level</param>
    public CompositeLevel(int[] levelsNums)
    {
        // Keeps the caller's array reference, so later changes to that array show up in this
        // level.
        this.levelsNums = levelsNums;
    }
}
