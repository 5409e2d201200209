using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a scriptable object holding prefabs for various levels
/// </summary>
[CreateAssetMenu(fileName = "CompositeLevels", menuName = "ScriptableObjects/Composite Levels", order = 1)]
public class CompositeLevels : ScriptableObject
{	
	//holds the list of prefabs
	public List<LevelDef> prefabs;
}
