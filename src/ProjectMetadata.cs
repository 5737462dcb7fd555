/*
 * Reads values from the ProjectMetadata JSON resource, which is parsed once into a cached
 * Hashtable until Clear empties it.
 */
using UnityEngine;
using System.Collections;

public class ProjectMetadata
{
	private static Hashtable data;
	
	public static void Clear()
	{
		data = null;
	}
	
	public static object Get(string key)
	{
		if (data == null)
		{
			TextAsset asset = (TextAsset)Resources.Load("ProjectMetadata");
			data = (Hashtable)json.JParser.decode(asset.text);
		}
		return data[key];
	}
}
