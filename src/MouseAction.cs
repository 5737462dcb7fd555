using UnityEngine;
/// <summary>
/// Mouse events on a collider
/// </summary>
public enum MouseAction
{
	
	/// <summary>
	/// Explicit values keep the numbers fixed if members are reordered.
	/// </summary>
	Up = 0 , 
	
	
	Down = 1 , 
	
	
	Enter = 2,
	
	/// <summary>
	/// When the mouse exits a collider, it sends this event.
	/// </summary>
	Exit = 3,
	
	/// <summary>
	/// When the mouse spontaneously appears over a collider, it sends this event.
	/// </summary>
	Over = 4
	
}
