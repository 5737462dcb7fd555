// Stand-in for the engine's standard-asset image effects ColorCorrectionCurves, BloomAndLensFlares, Vignetting: they hold their values; nothing is drawn.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	public AnimationCurve redChannel = Identity();
	public AnimationCurve greenChannel = Identity();
	public AnimationCurve blueChannel = Identity();
	// The curves baked into a 256-step lookup ramp, as the effect would upload it.
	public Color[] ramp;

	static AnimationCurve Identity() { return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)); }

	public void UpdateParameters()
	{
		ramp = new Color[256];
		for (int k = 0; k < 256; k++)
		{
			float t = k / 255f;
			ramp[k] = new Color(Mathf.Clamp01(redChannel.Evaluate(t)), Mathf.Clamp01(greenChannel.Evaluate(t)), Mathf.Clamp01(blueChannel.Evaluate(t)));
		}
	}
}

public class BloomAndLensFlares : MonoBehaviour
{
	public float bloomIntensity = 0.5f;
	public float sepBlurSpread = 1.5f;
}

public class Vignetting : MonoBehaviour
{
	public float chromaticAberration = 0.2f;
	public float blur = 0.1f;
	public float blurSpread = 1.5f;
}
