// Stand-in for the engine's standard assets Perlin and FractalNoise: gradient noise and Musgrave's hybrid multifractal, written from the callers and the published algorithms, not the maker's files.
using System;

public class Perlin
{
	readonly int[] perm = new int[512];
	readonly float[] grad1 = new float[256];
	readonly float[] gx = new float[256], gy = new float[256];

	public Perlin()
	{
		var rnd = new Random(7);
		for (int k = 0; k < 256; k++) perm[k] = k;
		for (int k = 255; k > 0; k--) { int j = rnd.Next(k + 1); (perm[k], perm[j]) = (perm[j], perm[k]); }
		for (int k = 0; k < 256; k++)
		{
			perm[k + 256] = perm[k];
			grad1[k] = (float)(rnd.NextDouble() * 2 - 1);
			double a = rnd.NextDouble() * 2 * Math.PI;
			gx[k] = (float)Math.Cos(a);
			gy[k] = (float)Math.Sin(a);
		}
	}

	static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
	static float Lerp(float t, float a, float b) { return a + t * (b - a); }

	// 1-D gradient noise: zero at whole numbers, about -1..1.
	public float Noise(float x)
	{
		int i = (int)Math.Floor(x);
		float f = x - i;
		int a = i & 255;
		return 2f * Lerp(Fade(f), grad1[perm[a]] * f, grad1[perm[a + 1]] * (f - 1));
	}

	// 2-D gradient noise with unit gradients, scaled to about -1..1.
	public float Noise(float x, float y)
	{
		int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y);
		float fx = x - ix, fy = y - iy;
		int a = ix & 255, b = iy & 255;
		int h00 = perm[perm[a] + b], h10 = perm[perm[a + 1] + b], h01 = perm[perm[a] + b + 1], h11 = perm[perm[a + 1] + b + 1];
		float u = Fade(fx), v = Fade(fy);
		float n0 = Lerp(u, gx[h00] * fx + gy[h00] * fy, gx[h10] * (fx - 1) + gy[h10] * fy);
		float n1 = Lerp(u, gx[h01] * fx + gy[h01] * (fy - 1), gx[h11] * (fx - 1) + gy[h11] * (fy - 1));
		return 1.4142135f * Lerp(v, n0, n1);
	}
}

public class FractalNoise
{
	readonly Perlin noise = new Perlin();
	readonly float[] exponent;
	readonly float lacunarity, octaves;

	public FractalNoise(float H, float lacunarity, float octaves)
	{
		this.lacunarity = lacunarity;
		this.octaves = octaves;
		exponent = new float[(int)octaves + 2];
		float frequency = 1;
		for (int k = 0; k < exponent.Length; k++) { exponent[k] = (float)Math.Pow(frequency, -H); frequency *= lacunarity; }
	}

	// Musgrave's hybrid multifractal: each octave is weighted by the running product of the ones below it.
	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (noise.Noise(x, y) + offset) * exponent[0];
		float weight = result;
		x *= lacunarity; y *= lacunarity;
		int i;
		for (i = 1; weight > 0.001f && i < octaves; i++)
		{
			if (weight > 1) weight = 1;
			float signal = (noise.Noise(x, y) + offset) * exponent[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity; y *= lacunarity;
		}
		float remainder = octaves - (int)octaves;
		if (remainder != 0) result += remainder * noise.Noise(x, y) * exponent[i];
		return result;
	}
}
