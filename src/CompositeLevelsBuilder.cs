using UnityEngine;

/// <summary>
/// Responsible for building a set of composite levels
/// </summary>
public class CompositeLevelsBuilder : MonoBehaviour
{	
	//ScriptableObject holding prefabs for various levels
	public CompositeLevels CompositeLevels;
	
	//beginning index for the level generation
	public int startIndex;
	
	//ending index for the level generation
	public int endIndex = 299;
}
