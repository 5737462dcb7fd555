/*
 * Opens an external web page on Click, passing the game's own page URL along.
 */
using UnityEngine;

public class ClickableLogo : MonoBehaviour
{
	void Click()
	{
        Debug.Log("going to URL");
        Application.OpenURL("http://www.gameportal.example/racing-games.html?utm_source=brandedgames&utm_medium=quadbiketrialking&utm_url="+Application.absoluteURL);
	}
}
