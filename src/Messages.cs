/*
 * Keeps a static table of format strings keyed by message name, filled by SetAll, and formats
 * lookups with string.Format; a missing key returns a bracketed placeholder instead. The component
 * sets itself as the static instance in Start. ShowMessage runs a coroutine on that instance to
 * fade text in, hold it and fade it out on the GuiItem on the same object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Messages : MonoBehaviour
{
	private static Dictionary<string,string> messages = new Dictionary<string,string>();
	
	
	
	public static Messages instance;
	
	
	void Start () {       
		instance = this;
	}
	/// <summary>
	/// Add throws on a key that is already present, so repeating a key across calls fails; the
	/// count is logged once per entry.
	/// </summary>
	public static void SetAll(System.Collections.Hashtable messagesHashtable)
	{
		
		foreach(DictionaryEntry entry in messagesHashtable)
		{
			messages.Add((string)entry.Key, (string)entry.Value);
			DebugX.Log("Set "+messages.Count+" messages");
		}
		
	}
	
	public static string Get(string key)
	{
		return Get(key, new object[0]);
	}
	
	public static string Get(string key, object value)
	{
		return Get(key, new object[]{value});
	}
	
	public static string Get(string key, object value1, object value2)
	{
		return Get(key, new object[]{value1, value2});
	}
	
	public static string Get(string key, object value1, object value2, object value3)
	{
		return Get(key, new object[]{value1, value2, value3});
	}
	
	/// <summary>
	/// A found key uses the values as format arguments. A missing key comes back as a placeholder:
	/// key menu with values 1 and 2 gives (?menu ["1","2"]?).
	/// </summary>
	public static string Get(string key, params object[] values)
	{
		if(messages.ContainsKey(key))
			return string.Format(messages[key], values);
		
		string valuesText = string.Empty;
		if(values.Length > 0)
		{
			valuesText = " [";
			for(int i=0; i< values.Length; i++)
			{
				valuesText+=       "\""+values[i].ToString()+"\"";
				if(i < values.Length-1) valuesText += ",";
			}
			valuesText+= "]";
		}
		
		return "(?"+key+valuesText+"?)";
	}
	
	public static void ShowMessage(string msg)
	{
		ShowMessage(msg, 3);
	}
	/// <summary>
	/// Stopping by name first means a new message cuts the previous fade short instead of two
	/// coroutines writing to the same GuiItem.
	/// </summary>
	public static void ShowMessage(string msg, float waitTime)
	{
		
		if(instance != null)
		{
			instance.StopCoroutine("ShowMessageCR");
			instance.StartCoroutine("ShowMessageCR",new object[]{msg, waitTime});
		}else{
			DebugX.LogError("No Message Instance to display message! \n"+msg);
		}
	}
	/// <summary>
	/// Needs a GuiItem on the same object. Each fade lasts 0.5 s of game time with alpha from
	/// InverseLerp, so alpha is 0.5 at 0.25 s in. The text is emptied at the end.
	/// </summary>
	public IEnumerator ShowMessageCR(object[] p){
		
		string msg = (string)p[0];
		float waitTime = (float)p[1];
		
		GuiItem messageGui = GetComponent<GuiItem>();
		DebugX.Log("Displaying Message: '"+msg+"' in: "+messageGui.name);
		Color normalCol = messageGui.style.normal.textColor;
		normalCol.a = 0f;
		messageGui.style.normal.textColor = normalCol;
		messageGui.text = msg;
		
		float startTime = Time.time;
		float fadeDuration = 0.5f;
		float endTime = startTime+fadeDuration;
		
		while(Time.time < endTime)
		{
			normalCol.a = Mathf.InverseLerp(startTime,endTime,Time.time);
			messageGui.style.normal.textColor = normalCol;
			yield return null;
		}
		normalCol.a = 1f;
		messageGui.style.normal.textColor = normalCol;
		
		yield return new WaitForSeconds(waitTime);
		
		startTime = Time.time;
		fadeDuration = 0.5f;
		endTime = startTime+fadeDuration;	
		while(Time.time < endTime)
		{
			normalCol.a = 1-Mathf.InverseLerp(startTime,endTime,Time.time);
			messageGui.style.normal.textColor = normalCol;
			yield return null;
		}
		
		messageGui.text = string.Empty;	
	}
		
}
