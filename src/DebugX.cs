/*
 * Passes messages and errors straight to Unity's Debug log and draws a cross marker from debug
 * lines; the two-argument DrawMarker uses a size of 1, so each arm reaches 0.5 from the centre.
 */
using UnityEngine;

public class DebugX {
	public static void Log(object message) {
		Debug.Log(message);
	}

	public static void LogError(object message) {
		Debug.LogError(message);
	}

	public static void DrawMarker(Vector3 position, Color colour) {
		DrawMarker(position, colour, 1f);
	}

	/// <summary>
	/// A cross of three lines, size long, one along each axis.
	/// </summary>
	public static void DrawMarker(Vector3 position, Color colour, float size) {
		float h = size * 0.5f;
		Debug.DrawLine(position - Vector3.right * h, position + Vector3.right * h, colour);
		Debug.DrawLine(position - Vector3.up * h, position + Vector3.up * h, colour);
		Debug.DrawLine(position - Vector3.forward * h, position + Vector3.forward * h, colour);
	}
}
