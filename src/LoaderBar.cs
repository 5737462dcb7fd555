/*
 * Shows streaming progress for level 1 as a growing bar and enables the start button when it is
 * full; StartGame then loads that level.
 */
using UnityEngine;

public class LoaderBar : MonoBehaviour
{
    private float originalWidth;
    private Vector3 originalPos;
    private GuiItem guiItem;
    public GameObject startButton; //the start button object
    private float loadTimeStart;
    private float minimumLoadTime = 8.0f;

	// Use this for initialization
	void Start () {
        guiItem = GetComponent<GuiItem>();
        
        originalWidth = guiItem.size.x;
        //pushback so width increases to the right
        originalPos = transform.position;
        
        loadTimeStart = Time.time;
	}
	
	void UpdateBar(float progress)
    {
        guiItem.size.x = originalWidth * progress;
        
        Vector3 targetPos = originalPos;
        
        // The centre moves from half a width left at 0 to the original spot at 1, so the left edge
        // stays put while the bar grows.
        targetPos.x = Mathf.Lerp(originalPos.x - originalWidth * 0.5f, originalPos.x, progress);
        
        transform.position = targetPos;
    }
	
	void Update () {
        float progress = Application.GetStreamProgressForLevel(1);
        
        float timeProgress = (Time.time - loadTimeStart) / minimumLoadTime;
        
        // Taking the smaller value makes the bar last at least minimumLoadTime, 8 seconds, even
        // when streaming finishes first.
        float progressFinal = Mathf.Min(progress, timeProgress);
        
        UpdateBar(progressFinal);

        if(progressFinal == 1.0f) {
            startButton.active = true;
        }
	}
	
	void StartGame() {
        //load main scene
        Application.LoadLevel(1);
	}
}
