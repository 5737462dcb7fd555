using UnityEngine;

public class KinectLimbSegment : MonoBehaviour {

	public Transform startJoint;
	public Transform endJoint;
	/// <summary>
	/// Nothing in the game reads this value.
	/// </summary>
	public float fixedLength;
	public bool solid;
	public bool scaleToLength = true;
	public bool positionBetweenJoints = true;
	public float lengthScaleFactor = 1.0F;
}
