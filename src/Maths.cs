using UnityEngine;

public class Maths {
	public static int Product(params int[] values) {
		int p = 1;
		foreach (int v in values)
			p *= v;
		return p;
	}

	/// <summary>
	/// Distance on the ground plane from point to the line through linePoint along the unit
	/// lineDirection; positive on the line's right, the side of (dir.z, 0, -dir.x).
	/// </summary>
	public static float SignedDistanceToLine2D(Vector3 point, Vector3 linePoint, Vector3 lineDirection) {
		return (point.x - linePoint.x) * lineDirection.z - (point.z - linePoint.z) * lineDirection.x;
	}
}
