/*
 * Lowers or raises rendering quality one level per call between 6 and 0, toggling camera effects,
 * lightmaps, shadows, tree billboards, pixel lights and particles in a fixed order.
 * DecreaseQuality applies the change for the current level and then decrements. IncreaseQuality
 * increments first and then reverses the change for the new level. Each step down can therefore be
 * undone by the next step up.
 */
using UnityEngine;

/* Adaptable to user hardware speed. Turns off most distant visual effects first.
 */
public class QBPerformanceSettings : PerformanceSettings {

	public override int MaxSetting { get{ return 6; } }

	private Camera cam;
	
	void Awake()
	{
		// Starts at full quality. The main camera is cached here for the effect toggles.
		currentSetting = MaxSetting;
		cam = Camera.main;
	}
	
	public override void DecreaseQuality()
	{
		// For example, at level 3 this turns off bloom and pixel lights and leaves level 2.
		// IncreaseQuality from 2 then turns them back on.
		switch(currentSetting){
			case 6: QualitySettings.currentLevel = QualityLevel.Good; break;
			case 5: cam.GetComponent<Vignetting>().enabled = false; 
				    cam.GetComponent<ColorCorrectionCurves>().enabled = false; 
				    cam.GetComponent<AutoExposure>().enabled = false; break;
			case 4: LightmapSettings.lightmapsMode = LightmapsMode.Single;
				    GameObject.Find("Sun").light.shadows = LightShadows.None; break;
			case 3: cam.GetComponent<BloomAndLensFlares>().enabled = false; 
				    QualitySettings.pixelLightCount = 0; break;
			case 2: Terrain.activeTerrain.treeBillboardDistance = 0; QualitySettings.currentLevel = QualityLevel.Simple; break;
			case 1: foreach(ParticleEmitter p in FindObjectsOfType(typeof(ParticleEmitter))){ p.enabled = false; p.gameObject.GetComponent<ParticleRenderer>().enabled = false; } break;
		}
		currentSetting--;
	}
	
	public override void IncreaseQuality()
	{
		currentSetting++;
		switch(currentSetting){
			case 1: foreach(ParticleEmitter p in FindObjectsOfType(typeof(ParticleEmitter))){ p.enabled = true; p.gameObject.GetComponent<ParticleRenderer>().enabled = true; } break;
			case 2: Terrain.activeTerrain.treeBillboardDistance = 150; QualitySettings.currentLevel = QualityLevel.Good; break;
			case 3: cam.GetComponent<BloomAndLensFlares>().enabled = true; 
				    QualitySettings.pixelLightCount = 1;break;
			case 4: LightmapSettings.lightmapsMode = LightmapsMode.Dual;
				    GameObject.Find("Sun").light.shadows = LightShadows.Soft; break;
			case 5: cam.GetComponent<Vignetting>().enabled = true; 
				    cam.GetComponent<ColorCorrectionCurves>().enabled = true; 
				    cam.GetComponent<AutoExposure>().enabled = true; break;
			case 6: QualitySettings.currentLevel = QualityLevel.Fantastic; break;
		}
	}
}
