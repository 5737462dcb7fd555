/*
 * Drives colour-correction curves, bloom and vignetting from the scene's measured brightness. A
 * hidden child camera with a narrower view renders into a small texture every sampleInterval
 * seconds, and the coroutine turns the average colour into viewBrightness. Each frame, Update
 * eases exposure toward that value and rebuilds the three channel curves from it. It also adds an
 * underwater tint and darkening, and scales the vignette by how fast the camera moves.
 */
using System.Collections;
using UnityEngine;

public class AutoExposure : MonoBehaviour {
	public float adjustSpeed;
	private ColorCorrectionCurves colorCorrection;
	private BloomAndLensFlares bloom;
	private Vignetting vignetting;
	public float brightnessRangeMin;
	public float brightnessRangeMax= 0.7f;
	public float adjustedDarkMax= 0.1f;
	public float adjustedLightMin= 0.1f;
	public float bloomAmount= 1f;
	public float fadeToBlack;
	private Texture2D lightmap;
	public int camSize= 64;
	public float sampleInterval= 0.3f;
	public float centreEffectScale= 0.7f;
	public Color underwaterTint = new Color(0.6f,0.8f,0.8f);
	public float underwaterDepthFade = 10.0f;
	public float exposure = 0.5f;
	public float vignetteMaxSpeed = 40.0f;
	private float vOriginalBlur;
	private float vOriginalBlurSpread;
	private float vOriginalChromaticAberration;
	public Color lowColorValues = Color.black;
	public Color highColorValues = Color.white;
	public RenderTexture renderTex;
	Texture2D readTex;
	Rect texRect;
	float viewBrightness;
	Camera exposureCam;
	public Transform water ;
	public bool underwaterEffects;
	
	Vector3 lastPosition;
	float vignetteSpeedFactor;
	
	void Start ( ){
		colorCorrection = GetComponent(typeof(ColorCorrectionCurves)) as ColorCorrectionCurves;
		vignetting	= GetComponent( typeof(Vignetting)) as Vignetting;
		
		// Captured once so speed can scale the vignette from 0 up to these values.
		vOriginalChromaticAberration	= vignetting.chromaticAberration;
		vOriginalBlur					= vignetting.blur;
		vOriginalBlurSpread				= vignetting.blurSpread;
		
		bloom = GetComponent(typeof(BloomAndLensFlares )) as BloomAndLensFlares;
		
		if ( renderTex == null ){
			renderTex = new RenderTexture ( camSize,camSize,24 );
		}
		// Mipmaps are enabled so the smallest level, one pixel for a square power-of-two texture
		// such as the default 64x64, stands for the whole capture.
		readTex = new Texture2D ( renderTex.width,renderTex.height,TextureFormat.RGB24,true  );
		texRect = new Rect (0.0f,0.0f,renderTex .width,renderTex .height);
		
		exposureCam =( new GameObject ("Exposure Cam",typeof ( Camera)) ).camera;
		exposureCam.transform.parent = transform;
		exposureCam.transform.localPosition = Vector3.zero;
		exposureCam.transform.localRotation = Quaternion.identity;
		exposureCam.clearFlags = camera.clearFlags;
		exposureCam.backgroundColor = camera.backgroundColor;
		if ( camera.clearFlags == CameraClearFlags.Skybox ){
			var sky = camera.GetComponent ( typeof (Skybox )) as Skybox;
			var expoSky = exposureCam.gameObject.AddComponent ( typeof (Skybox)) as Skybox;
			if (!sky || !sky .material ){
				expoSky .enabled = false;
			}
			else{
				expoSky .enabled = true;
				expoSky .material = sky .material;
			}
		}
		
		exposureCam.farClipPlane = camera.farClipPlane;
		exposureCam.nearClipPlane = camera.nearClipPlane;
		exposureCam.orthographic = camera.orthographic;
		// Narrowing the view by centreEffectScale makes the sample weigh the middle of the screen.
		exposureCam.fieldOfView = camera.fieldOfView *centreEffectScale;
		exposureCam.aspect = camera.aspect ;
		exposureCam.orthographicSize = camera.orthographicSize;
		
		exposureCam.targetTexture = renderTex;
		// Disabled so it draws only when SampleBrightness calls Render.
		exposureCam.enabled = false;
		
		StartCoroutine( SampleBrightness());		
	}
	
	IEnumerator SampleBrightness(){
		while (true){
			if ( enabled ){
				exposureCam.Render();
                RenderTexture.active = renderTex;
                readTex.ReadPixels( texRect,0,0);
                RenderTexture.active = null;
				// Refreshed each sample so the probe follows any zoom of the main camera.
				exposureCam.fieldOfView = camera.fieldOfView * centreEffectScale;
				Color viewColor = readTex.GetPixels (0,0,1,1,readTex.mipmapCount -1)[0];
				// Luma-weighted brightness of that pixel, mapped so brightnessRangeMin reads 0 and
				// brightnessRangeMax reads 1.
				viewBrightness = Mathf.InverseLerp (brightnessRangeMin,brightnessRangeMax,0.3f*viewColor.r+0.59f*viewColor.g+0.11f*viewColor.b);
			}
			yield return  new WaitForSeconds( sampleInterval);
		}
	}
	
	void Update (){
		float h = 0f;
		bool underWater = false;
		if (water != null){
			h = water .position.y - transform .position.y;
			underWater = ( h > 0f && underwaterEffects);
		}
		
		float bFactor = Mathf.InverseLerp ( brightnessRangeMin,brightnessRangeMax,viewBrightness);
		// Eases out: 0.5 becomes 0.75.
		bFactor = 1f - (1f-bFactor)*(1f-bFactor);
		// Each frame, exposure closes adjustSpeed times deltaTime of its gap.
		exposure = Mathf.Lerp ( exposure, bFactor,adjustSpeed *Time.deltaTime );
		
		Color eColor = underWater ? 	underwaterTint : Color.white;
		
		
		
		float underWaterExposureFactor = 1f;
		if ( underwaterEffects){
			// Positive h means water above the camera; with the default 10 m fade, 5 m deep gives
			// 0.5 and the factor never drops below 0.2, while above water it stays 1.
			underWaterExposureFactor = Mathf.Max (0.2f,Mathf.InverseLerp ( underwaterDepthFade , 0f,h));
		}
		eColor *= underWaterExposureFactor;
		
		eColor*= (1f-fadeToBlack);
		
		// With the defaults, exposure 0.5 gives a dark point of 0.05 and a light point of 0.55.
		// With black and white as the low and high colours, input between them is stretched with a
		// slope of 2. A darker scene narrows the span and brightens more.
		float darkBound = Mathf.Lerp (0f, adjustedDarkMax,exposure);
		float lightBound = Mathf.Lerp (adjustedLightMin, 1f ,exposure);
		
		var slopeValue = 1f / ( lightBound - darkBound);
		
		var key1 = new Keyframe (darkBound,lowColorValues.r ,slopeValue ,slopeValue );
		var key2 = new Keyframe ( lightBound, highColorValues.r * eColor.r,slopeValue ,slopeValue);
		var cr = new AnimationCurve ( key1,key2 );
		
		var key3 = new Keyframe (darkBound,lowColorValues.g ,slopeValue ,slopeValue );
		var key4 = new Keyframe ( lightBound, highColorValues.g * eColor.g,slopeValue ,slopeValue);
		var cg = new AnimationCurve ( key3,key4 );
				
		var key5 = new Keyframe (darkBound,lowColorValues.b ,slopeValue ,slopeValue );
		var key6 = new Keyframe ( lightBound, highColorValues.b * eColor.b,slopeValue ,slopeValue);
		var cb = new AnimationCurve ( key5,key6 );
		
		colorCorrection.greenChannel = cg;	
		colorCorrection.blueChannel = cb;
		colorCorrection.redChannel = cr;
		colorCorrection.UpdateParameters();
		
		var underFactor = underWater ? 2 : 1;
		
		// Bloom runs from 2 at exposure 0 to 1 at exposure 1 and is doubled underwater.
		bloom .bloomIntensity = Mathf.Lerp ( 2f, 1f, exposure)*underFactor*bloomAmount;
		bloom .sepBlurSpread =Mathf.Lerp(2f, 1f, exposure)*underFactor*bloomAmount;
		
		
		float carSpeed = 0.0f;
		// Skipped when time is stopped, so there is no divide by zero.
		if(Time.deltaTime > 0.0f)
			carSpeed = (transform.position - lastPosition).magnitude / Time.deltaTime;
		
		float targetVignetteBlurSpeedFactor = Mathf.InverseLerp (0.0f,vignetteMaxSpeed,carSpeed);
		
		// Each frame the factor closes deltaTime of its gap; it reaches the original vignette
		// strength at vignetteMaxSpeed.
		vignetteSpeedFactor = Mathf.Lerp(vignetteSpeedFactor,targetVignetteBlurSpeedFactor, Time.deltaTime);
		
		vignetting.chromaticAberration = vOriginalChromaticAberration* vignetteSpeedFactor;
		vignetting.blur	= vOriginalBlur* vignetteSpeedFactor;
		vignetting.blurSpread					= vOriginalBlurSpread* vignetteSpeedFactor;
		
		
		lastPosition = transform.position;
	}
}
