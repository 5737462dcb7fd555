/*
 * Tunes a PerformanceSettings level from the measured frame rate. Start steps the level down
 * MaxSetting times and then up to the saved or middle level, and can add a GuiItem that shows the
 * rate. After StartControlling, Update averages frames per second over a five-sample ring every
 * half second. Every four seconds it steps quality up above adjustUpFpsThreshold or down below
 * adjustDownFpsThreshold. Automatic tuning stops once it has both raised and lowered more than
 * once, or when a debug key changes the level.
 */
using UnityEngine;

public class Performance : MonoBehaviour
{
	public float adjustUpFpsThreshold = 40;
	public float adjustDownFpsThreshold = 22;
	
	int runningAverageIndex = 0;
	/// <summary>
	/// Seeded at 60 so the first averages are not pulled toward zero before five real samples
	/// exist.
	/// </summary>
	float[] runningAverages = {60,60,60,60,60};
	float updatePeriod = 0.5f;
	float fps = 0;
	
	float countFrames;
	float nextAverageTime = 0;
	float nextAppraisalTime = 0;
	float appraisalPeriod  =4;
	
	int autoDecreased = 0;
	int autoIncreased = 0;
	bool init = true;
	float lastSampleTime = 0;
	bool autoAdjust = true;
	/// <summary>
	/// Seconds without a change after which auto tuning switches off.
	/// </summary>
	float autoOffTime = 9999;
	float timeSinceLastAdjust;
	
	GuiItem fpsDisplay;
	
	public int targetFrameRate = 120;
	
	public bool showFPS = true;

	public bool started = false;
	
	PerformanceSettings settings;
	void Start()
	{
		settings = GetComponent<PerformanceSettings>();
		if(settings == null)
		{
			Debug.LogError("Performance control has no PerformanceSettings component attached!");
			return;
		}
		
		Application.targetFrameRate = targetFrameRate;
		
		// -1 means no saved level, so the start is halfway: MaxSetting 5 gives 2 by integer
		// division.
		int startQual = PlayerPrefs.GetInt("quality",-1);
		if(startQual == -1)
			startQual = settings.MaxSetting/2;
	
		// Stepping down fully and then up sets the level by counted steps from its lowest point;
		// each step also writes the prefs.
		for(int i=0; i< settings.MaxSetting; i++)
			{DecreaseQuality();}
		
		if(startQual > 0)
			for(int i=0; i< startQual;i++)
				{IncreaseQuality();}
		
		
		if(showFPS)
		{
			fpsDisplay = gameObject.AddComponent<GuiItem>();			
			fpsDisplay.size = new Vector2(128,64);
			// GuiItem treats position as the centre, so half the size puts the box's min corner at
			// design coordinate (0,0).
			fpsDisplay.transform.position = fpsDisplay.size*0.5f;
		}
		
	}
	
	
	
	public void StartControlling(){
		started = true;
	}
	
	void Update ()
	{
		if(started)
		{
		// The first controlled frame sets every timer from now, so time before StartControlling is
		// not counted.
		if(init)
		{
			nextAppraisalTime = Time.realtimeSinceStartup+appraisalPeriod;
			nextAverageTime = Time.realtimeSinceStartup+updatePeriod;
			lastSampleTime = Time.realtimeSinceStartup;
			
			init = false;
			timeSinceLastAdjust = Time.realtimeSinceStartup;
			
		}
	
		UpdateFPS();
		
		if(autoAdjust)
		{			
			UpdateAppraisal();
			
			// Counts above one in both directions mean the level has gone back and forth, so
			// tuning stops at the current level.
			if(autoIncreased > 1 && autoDecreased > 1)
				 autoAdjust = false;
		}
		
		//debug keys..
		if(Input.GetKeyDown(KeyCode.Equals)
		||Input.GetKeyDown(KeyCode.Plus))
		{
			IncreaseQuality();
			autoAdjust = false;
		}
		if(Input.GetKeyDown(KeyCode.Minus)){
			 DecreaseQuality();
			autoAdjust = false;
		}
		}
	}
	
	/// <summary>
	/// Counts frames and, once the half-second period passes, divides by the real elapsed time,
	/// e.g. 15 frames over 0.5 s gives 30. The slot advances before writing, so the oldest of the
	/// five samples is overwritten, and fps is their mean. The label is red below the down
	/// threshold, yellow above the up threshold and green between them.
	/// </summary>
	void UpdateFPS()
	{
		if(Time.realtimeSinceStartup > nextAverageTime)
		{
			float duration = Time.realtimeSinceStartup - lastSampleTime;
			lastSampleTime =Time.realtimeSinceStartup;
			float thisFPS = countFrames/ duration;
			
			runningAverageIndex++;
			runningAverageIndex %= runningAverages.Length;
			runningAverages[runningAverageIndex]  = thisFPS;
			
			
			fps = 0;
			foreach(float f in runningAverages)
				fps +=f;
			
			fps /= runningAverages.Length;
			
			if(fpsDisplay != null)
			{
				fpsDisplay.text = "Q"+settings.CurrentSetting+"/"+settings.MaxSetting+" : "+((int)fps)+" fps";
				if(fps < adjustDownFpsThreshold)
				fpsDisplay.style.normal.textColor = Color.red;
				else
				if(fps > adjustUpFpsThreshold)
					fpsDisplay.style.normal.textColor = Color.yellow;
				else
					fpsDisplay.style.normal.textColor = Color.green;
			}
			
			nextAverageTime =Time.realtimeSinceStartup+ updatePeriod;
			
			countFrames = 0;
		}
		
		countFrames++;
		
	}
	
	/// <summary>
	/// Both thresholds are strict, and with the defaults of 40 and 22 at most one branch runs per
	/// appraisal; each change resets the timer compared against autoOffTime.
	/// </summary>
	void UpdateAppraisal()
	{
		if(Time.realtimeSinceStartup - timeSinceLastAdjust > autoOffTime){
			autoAdjust = false;
			DebugX.Log("Degradation control - auto off.");
		}
		
		if(Time.realtimeSinceStartup > nextAppraisalTime)
		{
			DebugX.Log(((int)fps)+" fps");
			if(fps > adjustUpFpsThreshold)
			{
				
				IncreaseQuality();
				autoIncreased++;
				
				timeSinceLastAdjust = Time.realtimeSinceStartup;
				
			}
			if(fps < adjustDownFpsThreshold)
			{
				
					
					DecreaseQuality();
					autoDecreased++;
					timeSinceLastAdjust = Time.realtimeSinceStartup;
			}
			
			nextAppraisalTime = Time.realtimeSinceStartup+appraisalPeriod;
		}
	}
		
	/// <summary>
	/// The level is saved even when it is already at the maximum, as in DecreaseQuality, so the
	/// prefs always hold the current level.
	/// </summary>
	void IncreaseQuality()
	{
		if(settings.CurrentSetting < settings.MaxSetting)
		{
			DebugX.Log("Increasing quality to level "+(settings.CurrentSetting+1)+" (fps:"+fps+")");
			settings.IncreaseQuality();
		}
		PlayerPrefs.SetInt("quality",settings.CurrentSetting);
	}
	
	void DecreaseQuality()
	{
		if(settings.CurrentSetting > 0)
		{
			DebugX.Log("Decreasing quality to level "+(settings.CurrentSetting-1)+" (fps:"+fps+")");
			settings.DecreaseQuality();
		}
		PlayerPrefs.SetInt("quality",settings.CurrentSetting);
	}
}
