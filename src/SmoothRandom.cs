/*
 * Samples one shared FractalNoise, created on first use, along game time scaled by speed, so the
 * values drift smoothly over time; each vector component uses a different second argument so the
 * three differ.
 */
using UnityEngine;

public class SmoothRandom
{

    public static Vector3 GetVector3(float speed)
    {
        float t = (Time.time * 0.01f) * speed;
        return new Vector3(SmoothRandom.Get().HybridMultifractal(t, 15.73f, 0.58f),
            SmoothRandom.Get().HybridMultifractal(t, 63.94f, 0.58f),
            SmoothRandom.Get().HybridMultifractal(t, 0.2f, 0.58f)
        );
    }
    public static float Get(float speed)
    {
        float t = (Time.time * 0.01f) * speed;
        // Time is scaled by 0.01 twice here, so the scalar drifts a hundredth as fast as a vector
        // component at the same speed.
        return SmoothRandom.Get().HybridMultifractal((t * 0.01f), 15.7f, 0.65f);
    }

    static FractalNoise s_Noise;

    private static FractalNoise Get()
    {
        if (s_Noise == null)
        {
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
        }
        return s_Noise;
    }
}
