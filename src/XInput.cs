using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives touch, tilt and tap input that works on devices and falls back to the mouse elsewhere.
/// </summary>
public class XInput : MonoBehaviour {

	/// <summary>
	/// The touch start info contains the start position and time of a touch.
	/// </summary>
	public class TouchStartInfo{
		public Vector2 startPosition;
		public float startTime;
		/// <summary>
		/// startTime is not set here, so it stays 0.
		/// </summary>
		public TouchStartInfo(XTouch touch){
			this.startPosition = touch.position;
		}
	}

	/// <summary>
	/// A touch shorter than this many seconds that never left its start point counts as a tap.
	/// </summary>
	public float tapTime = 0.7f;

	/// <summary>
	/// The simulated device model prefab, a device to mimic tilting when simulating accelerometer touches
	/// </summary>
	public Transform deviceModelPrefab;
	
	/// <summary>
	/// The instantiated device model.
	/// </summary>
	Transform deviceModel;

	/// <summary>
	/// The instance of this class. 
	/// We use a singleton class here.
	/// </summary>
	static XInput _instance;
	/// <summary>
	/// Set once the device tilt is simulated with the mouse.
	/// </summary>
	public bool displayDeviceTilt;




	/// <summary>
	/// The device model offset, move the device in the view of the simulation camera.
	/// </summary>
	public Vector3 deviceModelOffset = new Vector3();
	
	public enum AxisControlMode {
		LandscapeSteeringWheel,
		LandscapeTiltTable,
		PortraitTiltTable,
		DragAxes
	}
	/// <summary>
	/// How the input axes are controlled
	/// </summary>
	public AxisControlMode axisControlMode = AxisControlMode.LandscapeSteeringWheel;
	
	/// <summary>
	/// The resting orientation of the simulated device model for the current control mode.
	/// </summary>
	Quaternion defaultOrientation = new Quaternion();
	
	/// <summary>
	/// The acceleration reading of a device at rest in the current control mode.
	/// </summary>
	Vector3 zeroInput = new Vector3();
	private static float dragX;
	private static float dragY;
	
	/// <summary>
	/// The render texture that all other cameras draw into while the device is simulated
	/// </summary>
	public RenderTexture iPhoneRenderTexture;
	
	
	public bool debug;
	GuiItem debugText;
	
	
	GUIText swipeText;
	/// <summary>
	/// Static, so all instances share the real or simulated choice.
	/// </summary>
	private static bool useRealAcceleration; // revert to mouse if accelerometer cant be found
	private static bool useRealTouches ;// revert to mouse if it cant be found
	private static XTouch lastMouseTouch;
	
	/// <summary>
	/// Indexed by finger id; 16 slots, so a finger id of 16 or more would be out of range.
	/// </summary>
	private static XTouch[] activeTouches;
	
	public static int touchCount {
		get {
			return numActiveTouches;
		}
	}
	
	/// <summary>
	/// The simulated device camera.
	/// </summary>
	Camera XInputCam;
	
	/// <summary>
	/// The num active touches.
	/// </summary>
	private static int numActiveTouches;
		
	/// <summary>
	/// The touches active this frame.
	/// </summary>
	public static XTouch[] touches;
	private static Dictionary<string,int> def;
	/// <summary>
	/// Gets the instance unless it doesnt exist in which case it creates one
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static XInput instance{
		get{
			if ( _instance == null ){
				// An XInput already in the scene is used before a new one is created.
				_instance = FindObjectOfType(typeof (XInput)) as XInput;
				if (_instance == null){
					DebugX.Log ("Creating XInput object");
					GameObject holder = new GameObject( "_XInput" );
					_instance = holder.AddComponent<XInput>();
				}
			}
			
			return _instance;
		}
	}
	#region intialisaiton
	/// <summary>
	/// Sets the resting orientation for the control mode, chooses real or simulated input
	/// for the platform and adds the debug text when debugging.
	/// </summary>
	void  Awake (){
		Debug.Log ("xInput tiltControlMode:"+axisControlMode);
		// DragAxes has no case, so its resting orientation and zero input stay at default values.
		switch( axisControlMode){
			case AxisControlMode.LandscapeSteeringWheel:
				defaultOrientation = Quaternion.Euler(0,-180,-90);
				zeroInput = new Vector3(-1,0,0);
				break;
			case AxisControlMode.LandscapeTiltTable:
				defaultOrientation = Quaternion.Euler(0,180,-90);
				zeroInput = new Vector3(0,0,-1);
				break;
			case AxisControlMode.PortraitTiltTable:
				defaultOrientation = Quaternion.Euler(0,180,0);
				zeroInput = new Vector3(0,0,-1);
				break;
		}
		
		if( Application.platform == RuntimePlatform.Android ||Application.platform == RuntimePlatform.IPhonePlayer)
		{
			useRealAcceleration = true;
			useRealTouches = true;
		}
		else {
			useRealAcceleration = false;
			useRealTouches = false;
		}
		// Touch slots are only created here, so Update needs Awake to have run first.
		activeTouches = new XTouch[16];
		
		if ( debug ){
			
			debugText = gameObject.AddComponent<GuiItem>();
			debugText.size = new Vector2(512,256);
			// Moves this object's transform, which positions the debug text.
			transform.position = new Vector3(260,132,0);
		}
	}
	#endregion
	
	
	#region device simulation and interaction
	/// <summary>
	/// Gets the acceleration of the device using the mouse as a simulator
	/// </summary>
	/// <value>
	/// The acceleration.
	/// </value>
	public static Vector3 acceleration{
		get {
			// Switches to the real sensor once it gives any nonzero reading, and never switches
			// back.
			if ( useRealAcceleration ){
				return Input.acceleration;
			} else {
				// see if the device gets input, if so then set it to say it does
				if (Input.acceleration.magnitude > 0){
					useRealAcceleration = true;
				}
				instance.displayDeviceTilt = true;
				// so just in case for some reason the device is not accelerometrous
				Vector3 v = new Vector3();// the result
				// get the mouse direction in 2d
				float mouseX = Mathf.Clamp((Screen.width-Input.mousePosition.x)/(Screen.width*0.5f)-1,-1,1);
				float mouseY = Mathf.Clamp((Screen.height-Input.mousePosition.y)/(Screen.height*0.5f)-1,-1,1);
				switch(instance.axisControlMode){
					case AxisControlMode.LandscapeSteeringWheel:
						v.y = mouseX;
						v.z = mouseY;
						// The third component shrinks toward 0 as the mouse leaves centre, keeping
						// the vector near unit length before normalising.
						v.x = -1 + Mathf.Abs(mouseX);
						break;
					case AxisControlMode.LandscapeTiltTable:
						v.y = -mouseX;
						v.x = -mouseY;
						v.z = -1 + Mathf.Abs(mouseX) + Mathf.Abs(mouseY);
						break;
					case AxisControlMode.PortraitTiltTable:
						v.x = -mouseX;
						v.y = mouseY;
						v.z = -1 + Mathf.Abs(mouseX) + Mathf.Abs(mouseY);
						break;
				}
				// At screen centre in LandscapeSteeringWheel this gives (-1,0,0), matching
				// zeroInput; DragAxes leaves v zero, and normalising it returns zero.
				v.Normalize();
				return v;
			}	
		}
	}
	
	/// <summary>
	/// Reads a named axis from the tilt or drag input, like Input.GetAxis
	/// </summary>
	/// <returns>
	/// The axis.
	/// </returns>
	/// <param name='axis'>
	/// Axis.
	/// </param>
	public static float GetAxis( string axis){
		// Only "Horizontal" and "Vertical" are known; any other name returns 0.
		switch( axis ){
			case "Horizontal":
				return HorizontalTiltAxis;
			case "Vertical":
				return VerticalTiltAxis;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// Gets the horizontal tilt axis, ranged -1 to 1 the variable used for directioning
	/// </summary>
	/// <value>
	/// The horizontal tilt axis.
	/// </value>
	/// 
	public static float HorizontalTiltAxis{
		get{
			switch(instance.axisControlMode){
				case AxisControlMode.LandscapeSteeringWheel:
					return acceleration.y;
				case AxisControlMode.LandscapeTiltTable:
					return acceleration.y;
				case AxisControlMode.PortraitTiltTable:
					return acceleration.x;
				case AxisControlMode.DragAxes:
					return dragX;
				default:
					return 0;
			}
		}	
	}
	
	/// <summary>
	/// Gets the vertical tilt axis, ranged -1 to 1, the variable that's generally used in gas and brake pedals 
	/// </summary>
	/// <value>
	/// The vertical tilt axis.
	/// </value>
	public static float VerticalTiltAxis {
		get {
			switch(instance.axisControlMode){
				case AxisControlMode.LandscapeSteeringWheel:
					return acceleration.z;
				case AxisControlMode.LandscapeTiltTable:
					return acceleration.x;
				case AxisControlMode.PortraitTiltTable:
					return -acceleration.y;
				case AxisControlMode.DragAxes:
					return dragY;
				default:
					return 0;
			}
		}	
					
	}
	
	
	/// <summary>
	/// Creates the simulated device model and its camera when no real accelerometer is used
	/// </summary>
	void  Start (){
		// Real acceleration is only chosen on Android or iPhone at this point, so other platforms
		// get the model.
		if ( !useRealAcceleration ){
			if ( deviceModelPrefab == null ){
				Debug.LogWarning("Warning : no model prefab set for XInput device simulation mode");
			}else{
				
				deviceModel = new GameObject( "XInput Device Model Pivot").transform;
				
				Transform model = (Transform) Instantiate(deviceModelPrefab);
				model.parent = deviceModel;
				model.localRotation = Quaternion.identity;
				
				XInputCam = new GameObject("XInput Camera",typeof(Camera)).camera;
				// The simulation camera renders only the XInput layer; if that layer does not
				// exist NameToLayer returns -1 and this shift is not a valid mask.
				XInputCam.cullingMask = 1 << LayerMask.NameToLayer("XInput");
				XInputCam.fieldOfView = 40;
				XInputCam.backgroundColor = Color.white*0.8666667f;
				
				
				deviceModel.parent = XInputCam.transform;
				deviceModel.localPosition = deviceModelOffset;
				deviceModel.localRotation = defaultOrientation;

				// Repeats each second so cameras created later are redirected too.
				InvokeRepeating("CheckRenderTextures",0,1);
				Debug.Log ("XInput Created device model");
			}
		}	
	}
	
	void CheckRenderTextures(){
		foreach( Camera cam in FindObjectsOfType(typeof(Camera))){
			if ( cam != XInputCam ){
				// Every other camera draws into the render texture and stops rendering the XInput
				// layer.
				cam.targetTexture = iPhoneRenderTexture;
				cam.cullingMask &= ~( 1 << (LayerMask.NameToLayer("XInput")) );
			}
		}
	}
	
	#endregion
	
	#region and update it
	/// <summary>
	/// Update this instance.
	/// </summary>
	void  Update (){
		CodeProfiler.Begin("XInput:Update");
		string status = "useRealTouches: "+useRealTouches+" useAccel:"+useRealAcceleration+"\n";
		if ( debug ){
			foreach( Touch t in Input.touches){
				status += t.fingerId +": "+t.position + " delta:"+t.deltaPosition + " " + t.phase +"\n";
			}
			
			debugText.text = status;
		}
		// if we have a device model, then tilt it to match the acceleration
		if ( deviceModel != null ){
			deviceModel.localPosition = deviceModelOffset;
				Quaternion q;
				
					// Rotates the model by how far the reading is from the rest reading, so a rest
					// reading shows the default orientation.
					q = Quaternion.FromToRotation(zeroInput, acceleration);
				
				deviceModel.localRotation = defaultOrientation * q;
		}
		
		if ( Input.touchCount > 0 ){
			
			// Real touches are latched on the first frame any touch appears, and mouse simulation
			// stops for good.
			useRealTouches = true;
		}
		
		
		
		if ( !useRealTouches ){
			XTouch touch = null;
			if (Input.GetMouseButton(0)){
				touch = new XTouch();
				touch.startPosition = Input.mousePosition;
				touch.position = Input.mousePosition;
				// Delta is zero on the first frame of a press because there is no earlier mouse
				// touch.
				if (lastMouseTouch != null) touch.deltaPosition = touch.position - lastMouseTouch.position;
				touch.deltaTime = Time.deltaTime;
				touch.fingerId = 0;
				touch.tapCount = 0;
				
				// Each frame makes a new XTouch, so startPosition is the current mouse position;
				// the slot's own touch keeps its first values through Update.
				if ( lastMouseTouch == null ) touch.phase = TouchPhase.Began;
				else if ( lastMouseTouch.position == touch.position ) touch.phase = TouchPhase.Stationary;
				else touch.phase = TouchPhase.Moved;
				
				lastMouseTouch = touch;
				
			}else{
				//there is no mouse button down
				// if the last mouse touch still exists, it ends this frame
				if ( lastMouseTouch != null ) {
					// The last touch is reported once more with phase Ended, then dropped the
					// frame after.
					touch = lastMouseTouch;
					touch.phase = TouchPhase.Ended;
				}
				
				lastMouseTouch = null;
			}
			
			if (touch != null){
				// The first touch is stored as is and later frames update it, so its start
				// position and time persist for tap detection.
				if ( activeTouches[0] == null) activeTouches[0] = touch;
				else activeTouches[0].Update(touch);
			}
			else{
				activeTouches[0] = null;
			}
			
		} else {
			// check real touches and update active touches accordingly.
			UpdateTouches(Input.touches);
		}
		
		
		
		// Drag axes fall to 0 whenever finger 0 is absent.
		if ( activeTouches[0] == null ){
			dragX = 0;
			dragY = 0;
		}
		
		
		numActiveTouches = 0;
		
		List<XTouch> tchs = new List<XTouch>();
		foreach ( XTouch t in activeTouches ){
			if ( t != null ){
				numActiveTouches ++;
				tchs.Add(t);
				
				if ( t.fingerId == 0){
					// Drag follows finger 0's movement this frame; 10 pixels gives 1.
					dragX = t.deltaPosition.x / 10f;
					dragY = t.deltaPosition.y / 10f;
				}
				
				if ( t.phase == TouchPhase.Ended ){
					// A tap needs the touch to end within tapTime and never have moved.
					if ( Time.time - t.startTime < tapTime && !t.moved){
						Tap(t);

					}
				}
			}
		}
		// touches is rebuilt every frame, so earlier arrays are not updated.
		touches = tchs.ToArray();
		
		
		
		
		
		if ( debug ){
			// show event handling debug stuff
			status = status +"--------------\n";
			foreach ( XTouch t in touches ){
				if ( t != null ) status = status +t.fingerId +": "+t.position + " delta:"+t.deltaPosition + " " + t.phase + " moved:"+t.moved +"\n";
				else status = status +"null \n";
			}
			debugText.text = status;
			
		}
		
		CodeProfiler.End("XInput:Update");
		
	}
	#endregion
	
	#region touch handling

	/// <summary>
	/// This just takes the array of real touches and compares them to the active touches
	/// 
	/// </summary>
	/// <param name='touches'>
	/// Touches.
	/// </param>
	public void UpdateTouches(Touch[] touches){
		// Marks all as unseen so touches absent this frame can be removed below.
		for( int i = 0 ; i < activeTouches.Length;i++){
			if (activeTouches[i] != null) {
				activeTouches[i].active = false;
			}
		}
		
		for( int i=0;i<touches.Length;i++){
			Touch touch = touches[i];
			// Assumes fingerId is below 16.
			XTouch active = activeTouches[touch.fingerId];
			if ( active == null ){
				// A new touch is created active, so it survives the cleanup below.
				activeTouches[touch.fingerId] = new XTouch(touch);
			} else {
				active.Update(touch);
				active.active = true;
			}
			
		}
		
		// check all active touches and remove stale ones
		for( int i = 0 ; i < activeTouches.Length;i++){
			if (activeTouches[i] != null) {
				if( activeTouches[i].active == false ){
					// An Ended touch seen this frame still stays until the frame it disappears.
					activeTouches[i] = null;
				}
			}
		}
	}
	
	private void Tap(XTouch touch){
		if ( Camera.main != null ){
			Ray tapRay = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit ;
			if (Physics.Raycast(tapRay,out hit)){
				Debug.Log ("tapped "+hit.collider.name);
				
				// if the thing supports the method
				hit.collider.SendMessage("Tap",SendMessageOptions.DontRequireReceiver);
			} else{
				Debug.Log ("tap hit nothing");
			}
		}
	}
	#endregion
}
