using UnityEngine;

/// <summary>
/// Pixel blending modes.
/// </summary>
public enum PixelBlendMode {
	/// <summary>
	/// Blend modes for combining pixel values.
	/// </summary>
	Max,
	Min,
	Multiply,
	Add,
	Subtract
}
