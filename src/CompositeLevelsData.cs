using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Class responsible for persisting composite levels data
/// </summary>
public class CompositeLevelsData
{	
	//name of the data file
	private const string dataName = "CompositeLevels";
	
	//extension of the data file
	private const string dataExtension = ".json";

    /// <summary>
    /// Saving the specified levels data to a file
    /// </summary>
    /// <param name="levels">the levels data to save</param>
    public static void Save(List<CompositeLevel> levels)
    {		
	//saving to the location of the resources
        string path = "Assets/Resources/" + dataName + dataExtension;
		
        // Overwrites the file with one JSON object per line. Load depends on this line-per-level
        // layout. The path is relative to the project folder.
        using (StreamWriter writer = File.CreateText(path))
        {
            levels.ForEach(level => writer.WriteLine(JsonUtility.ToJson(level)));
        }
    }

    /// <summary>
    /// Load the levels from a resource
    /// </summary>
    /// <returns></returns>
    public static List<CompositeLevel> Load()
    {		
	//text asset for the resource
        TextAsset textAsset = Resources.Load<TextAsset>(dataName); 
		
        // A missing resource gives an empty list, not null.
        if (null == textAsset)
        {
            return new List<CompositeLevel>();
        }

        using (MemoryStream stream = new MemoryStream(textAsset.bytes))
        {
            List<CompositeLevel> levels = new List<CompositeLevel>();
			
            using (StreamReader reader = new StreamReader(stream))
            {
                string line = null;

                // Reads to the end of the text. Every line must hold one complete CompositeLevel.
                while (null != (line = reader.ReadLine()))
                {
                    levels.Add(JsonUtility.FromJson<CompositeLevel>(line));
                }
            }

            return levels;
        }
    }
}
