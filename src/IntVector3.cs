using UnityEngine;

/// <summary>
/// A whole-number position, such as a cell of a grid.
/// </summary>
public struct IntVector3 {
	public int x, y, z;

	/// <summary>
	/// Each part is cut toward zero.
	/// </summary>
	public IntVector3(Vector3 v) : this(v.x, v.y, v.z) {
	}

	public IntVector3(float x, float y, float z) {
		this.x = (int)x;
		this.y = (int)y;
		this.z = (int)z;
	}

	public override string ToString() {
		return "(" + x + ", " + y + ", " + z + ")";
	}
}
