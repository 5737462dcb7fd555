using UnityEngine;

/// <summary>
/// This is used as a substitute for a touch in XInput
/// so its much the same as one, but it can also exist when real touches dont
/// like in the editor
/// </summary>
public class XTouch {
	public Vector2 startPosition;
	public float startTime;
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public int tapCount;
	public TouchPhase phase;
	public bool moved;
	
	
	/// <summary>
	/// Cleared by UpdateTouches each frame and set again while the touch is seen.
	/// </summary>
	public bool active = true;
	
	
	/// <summary>
	/// Sets the start time of the touch
	/// </summary>
	public XTouch(){
		// Position fields are left at zero here and are set by the caller.
		this.startTime = Time.time;
	}
	
	public XTouch(Touch touch){
		this.startPosition = touch.position;
		this.startTime = Time.time;
		this.fingerId = touch.fingerId;//copy stuff from the touch
		this.position = touch.position;
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;
		this.tapCount = touch.tapCount;
		this.phase = touch.phase;
	}
	
	/// <summary>
	/// Updates the touch using another touch:
	/// position, deltaPosition, deltaTime, tapCount and phase, and marks it as moved
	/// once it has left its start position.
	/// </summary>
	/// <param name='touch'>
	/// Touch.
	/// </param>
	public void Update(Touch touch){
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		tapCount = touch.tapCount;
		phase = touch.phase;
		// Once moved is set it never clears, even if the touch goes back to its start position.
		if ( this.position != this.startPosition) this.moved = true;
	}
	
	public void Update(XTouch touch){
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
		tapCount = touch.tapCount;
		phase = touch.phase;
		if ( this.position != this.startPosition) this.moved = true;
	}
}
