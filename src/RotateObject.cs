/*
 * Rotates this object each frame by a fixed automatic rate plus a player-driven rate, read per
 * axis from a chosen input source, scaled, optionally inverted and smoothed.
 */
using UnityEngine;

/// <summary>
/// This script is for allowing the player to rotate objects with keyboard or mouse input driving the rotation,
/// on top of an optional automatic rotation.
/// </summary>
public class RotateObject : MonoBehaviour {
	
	public enum RotateMethod { None, HorizontalAxis, VerticalAxis, MouseHorizontal, MouseVertical };
	
	public Vector3 autoDegreesPerSecond;
	public RotateMethod inputX = RotateMethod.None;
	public bool invertX;
	public RotateMethod inputY = RotateMethod.None;
	public bool invertY;
	public RotateMethod inputZ = RotateMethod.None;
	public bool invertZ;
	public float rotateXSpeed = 10;
	public float rotateYSpeed = 10;
	public float rotateZSpeed = 10;
	public float drag = 0.1f;
	public bool stopAutoWhenControlled=true;
	
	/// <summary>
	/// Smoothed player rotation rate in degrees per second per axis, kept between frames.
	/// </summary>
	Vector3 r ;

	void  Update (){
		transform.Rotate(autoDegreesPerSecond*Time.deltaTime);
		Vector3 input = new Vector3();
		input.x =  GetRawInput(inputX) * (invertX ? -1 : 1) * rotateXSpeed;
		input.y =  GetRawInput(inputY) * (invertY ? -1 : 1) * rotateYSpeed;
		input.z =  GetRawInput(inputZ) * (invertZ ? -1 : 1) * rotateZSpeed;
		// Lerp clamps its factor to 0..1, and Time.time*drag grows with play time: with drag 0.1
		// the factor reaches 1 after 10 seconds, after which r equals the input with no smoothing.
		r = Vector3.Lerp(r,input,Time.time*drag);
		
		transform.Rotate(r*Time.deltaTime);
		// Zeroing the field means automatic rotation never resumes after the first nonzero input.
		if (stopAutoWhenControlled && input.magnitude>0) {
			autoDegreesPerSecond = Vector3.zero;
		}
		
	}
	
	/// <summary>
	/// Same source mapping as GetRawInput, but through the smoothed Input.GetAxis.
	/// </summary>
	float GetInput(RotateMethod method){
		switch (method ) {
			case RotateMethod.None: 
				return 0;
			case RotateMethod.HorizontalAxis:
				return Input.GetAxis("Horizontal");
			case RotateMethod.VerticalAxis:
				return Input.GetAxis("Vertical");
			case RotateMethod.MouseHorizontal:
				return Input.GetAxis("Mouse X");
			case RotateMethod.MouseVertical:
				return Input.GetAxis("Mouse Y");
			default :
				return 0;
		}
	}
	
	/// <summary>
	/// Unsmoothed axis value for the chosen source; None and any other value give 0.
	/// </summary>
	float GetRawInput(RotateMethod method){
		switch (method ) {
			case RotateMethod.None: 
				return 0;
			case RotateMethod.HorizontalAxis:
				return Input.GetAxisRaw("Horizontal");
			case RotateMethod.VerticalAxis:
				return Input.GetAxisRaw("Vertical");
			case RotateMethod.MouseHorizontal:
				return Input.GetAxisRaw("Mouse X");
			case RotateMethod.MouseVertical:
				return Input.GetAxisRaw("Mouse Y");
			default :
				return 0;
		}
	}
	
}
