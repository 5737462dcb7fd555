using UnityEngine;
using System.Collections;

/* Any time you need to notify the player of something, you can use this script instead of a GuiItem. */

/// <summary>A pop-up message for the player.
/// </summary>
public class GameMessage : MonoBehaviour {
	
	/// <summary>
	/// Static so that Show can be called from anywhere. It relies on one instance having run Start.
	/// </summary>
	private static GuiItem messageGui;
	private static GameMessage instance;
	
	
	void Start () {
		messageGui = GetComponent<GuiItem>();
		instance = this;
	}

	public static void Show(string msg){
		Show(msg, 3);
	}
	public static void Show(string msg, float waitTime){
		Show(msg, waitTime, Screen.height / 2);
	}
	public static void Show(string msg, float waitTime, float yPos){
		//Only the active instance can do this. Others will fail.
		instance.StopCoroutine("ShowCR");
		// The coroutine is started by name so StopCoroutine can cancel an earlier message before a
		// new one replaces it.
		instance.StartCoroutine("ShowCR", new object[]{msg, waitTime, yPos});
	}
	
	
	/* Message fades in. It remains visible for the wait time before fading out.
	 */
	public IEnumerator ShowCR(object[] args){

		string msg = (string)args[0];
		float waitTime = (float)args[1];
		float yPos = (float)args[2];

		DebugX.Log("Displaying Message: '"+msg);


		Color normalCol = messageGui.style.normal.textColor;

		Vector3 pos = transform.position;
		pos.y = yPos;
		transform.position = pos;

		
		normalCol.a = 0;
		messageGui.style.normal.textColor = normalCol;
		messageGui.text = msg;
		
		
		// Fades use real time, so they still run while the game is paused. The hold uses
		// WaitForSeconds, which is scaled time.
		float startTime = Time.realtimeSinceStartup;
		float fadeDuration = 0.5f;
		float endTime = startTime + fadeDuration;
		
		//FadeIn
		while(Time.realtimeSinceStartup < endTime){
			
			normalCol.a = Mathf.InverseLerp(startTime, endTime, Time.realtimeSinceStartup);
			messageGui.style.normal.textColor = normalCol;
			yield return null;
		}
		normalCol.a = 1;
		messageGui.style.normal.textColor = normalCol;
		
		yield return new WaitForSeconds(waitTime);
		
		startTime = Time.realtimeSinceStartup;
		fadeDuration = 0.5f;
		endTime = startTime + fadeDuration;
		
		//FadeOut
		while(Time.realtimeSinceStartup < endTime){
			normalCol.a = 1f - Mathf.InverseLerp(startTime, endTime, Time.realtimeSinceStartup);
			messageGui.style.normal.textColor = normalCol;
			yield return null;
		}
		
		messageGui.text = "";
	}
}
