// Stand-in for the engine's standard-asset image effects ColorCorrectionCurves, BloomAndLensFlares, Vignetting: they hold their values; nothing is drawn.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	public AnimationCurve redChannel = Identity();
	public AnimationCurve greenChannel = Identity();
	public AnimationCurve blueChannel = Identity();

	static AnimationCurve Identity() { return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)); }

	// The effect would upload the curves here; nothing is drawn, so there is nothing to do.
	public void UpdateParameters() { }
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
