/*
 * On Click, finds the scene's GameControl and calls its Continue.
 */
using UnityEngine;
public class ContinueButton : MonoBehaviour

{
    void Click()
    {
        ((GameControl) FindObjectOfType(typeof(GameControl))).Continue();
    }
}
