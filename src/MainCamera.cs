/*
 * Moves the camera between CameraNode objects in the scene, blending position, rotation and field
 * of view over a set time. FindAllNodes collects the enabled nodes, with cycle nodes placed first.
 * SetNode and SetFromTo choose the previous node, the target and a finish time. Update then
 * interpolates each frame; when the blend ends it parents the camera to the target and hides that
 * node's listed renderers. Start calls StartPlayCam, and Intro ends with it; it picks the node
 * saved under the "cam" PlayerPrefs key or a default. Pressing C skips the intro or advances to
 * the next cycle node.
 */
using UnityEngine;
using System.Collections;

public class MainCamera : MonoBehaviour {

	/// <summary>
	/// After FindAllNodes this holds only enabled nodes, cycle nodes first; every index in nodeNum
	/// or from GetNodeNum points into it.
	/// </summary>
	private CameraNode[] cameraNodes;
	/// <summary>
	/// Index of the current target in cameraNodes; NextNode steps forward from here.
	/// </summary>
	private int nodeNum;
	/// <summary>
	/// Time.time at which the blend to target reaches 1.
	/// </summary>
	private float endTime;

	private CameraNode previous;
	private CameraNode target;

	private MoveMode moveMode = MoveMode.SmoothStep;
	private float lerpDuration;

	/// <summary>
	/// Lets StartPlayCam act only once, until Intro clears it again; Update also reads it to decide
	/// what the C key does.
	/// </summary>
	private bool startedPlayCam = false;
	
	private KeyCode[] numericKeycodes;
	public float defaultFOV = 65;
	public string defaultGameCameraName;
	private int numAudioSources;

	private enum MoveMode {
		Linear, SmoothStep, DoubleSmoothStep
	}

	/// <summary>
	/// Stays true while a blend runs, so the final snap, parenting and renderer hiding in Update
	/// happen once per move rather than every frame.
	/// </summary>
	private bool wasTransitioning = true;
	private bool transitioning;

	private CameraNode[] nonGameCameraNodes;
	private CameraNode[] gameCameraNodes;

	/// <summary>
	/// Set in Awake; StartIntro goes through it.
	/// </summary>
	public static MainCamera instance;
	
	private CameraNode currentNode;
	private bool debugCam;
	
	void Awake () {
		instance = this;
		FindAllNodes();	
		
		Debug.Log("Camera nodes: "+cameraNodes.Length);

		numericKeycodes = new KeyCode[] {
			 KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3,
			 KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6,
			 KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0};
		
	}

	// Use this for initialization
	void Start () {
		StartPlayCam();
	}
	
	public void FindAllNodes(){
		Object[] objects = FindObjectsOfType(typeof(CameraNode));
		cameraNodes = new CameraNode[objects.Length];
		for(int n=0;n<objects.Length;n++){
			cameraNodes[n] = objects[n] as CameraNode;
		}

		System.Collections.Generic.List<CameraNode> nonGameCameraNodes = new System.Collections.Generic.List<CameraNode>();
		System.Collections.Generic.List<CameraNode> gameCameraNodes = new System.Collections.Generic.List<CameraNode>();

		foreach(CameraNode node in cameraNodes){
			// Nodes whose component is disabled go into neither list, so they drop out of
			// cameraNodes entirely.
			if(node.enabled){
				if(node.inlcludeInCycleCams)
					gameCameraNodes.Add(node);
				else
					nonGameCameraNodes.Add(node);
			}
		}

		this.nonGameCameraNodes = nonGameCameraNodes.ToArray();
		this.gameCameraNodes = gameCameraNodes.ToArray();

		Debug.Log("nonGameCameraNodes:"+this.nonGameCameraNodes.Length);
		Debug.Log("gameCameraNodes:"+this.gameCameraNodes.Length);

		// Rebuilt in this order: with 2 cycle nodes and 3 others, indices 0-1 are cycle nodes and
		// 2-4 the rest.
		cameraNodes = new CameraNode[this.gameCameraNodes.Length + this.nonGameCameraNodes.Length];
		this.gameCameraNodes.CopyTo( cameraNodes, 0 );
		this.nonGameCameraNodes.CopyTo( cameraNodes, this.gameCameraNodes.Length );
	}
	
	public static void StartIntro(){
		instance.FindAllNodes();
		instance.StartCoroutine("Intro");
	}
	
	
	/// <summary>
	/// Snaps to Intro Cam Node 1 and blends to 2 over 6 seconds, then 3 to 4. Clearing
	/// startedPlayCam lets the closing StartPlayCam run, and lets C stop this coroutine early.
	/// </summary>
	IEnumerator Intro(){
		startedPlayCam = false;
		moveMode = MoveMode.SmoothStep;

		SetFromTo("Intro Cam Node 1","Intro Cam Node 2",6);
		
		yield return new WaitForSeconds(6);

		SetFromTo("Intro Cam Node 3","Intro Cam Node 4",6);
		
		yield return new WaitForSeconds(6);
		
		StartPlayCam();
	}

	public void StartPlayCam(){
		
		if(!startedPlayCam){
			startedPlayCam = true;
			moveMode = MoveMode.SmoothStep;
			if(PlayerPrefs.HasKey("cam")){
				var prefCamName = PlayerPrefs.GetString("cam");

				// GetNodeNum returns -1 only when no nodes exist at all; an unknown name resolves
				// to index 0 instead.
				if(GetNodeNum(prefCamName) == -1){
					Debug.LogWarning("camera prefCamName '"+defaultGameCameraName+"' is not present in the scene");
					if(gameCameraNodes.Length > 0){
						prefCamName = gameCameraNodes[0].name;
						PlayerPrefs.SetString("cam",prefCamName);

						SetNode(prefCamName,1);
					}
				}else
					SetNode(prefCamName,1);
			} else {
				if(GetNodeNum(defaultGameCameraName) == -1) {
					Debug.LogError("no cam pref set, and default game camera node '"+defaultGameCameraName+"' is not present in the scene!");
					if(gameCameraNodes.Length > 0){
						var prefCamName = gameCameraNodes[0].name;
						PlayerPrefs.SetString("cam",prefCamName);
						
						SetNode(prefCamName,1);
					}
				} else {
					Debug.Log("no cam pref set: using default cam '"+defaultGameCameraName+"'");
					SetNode(defaultGameCameraName,1);
					PlayerPrefs.SetString("cam",defaultGameCameraName);
				}

			}
		}
	}
	
	    

	/// <summary>
	/// Restores the outgoing target's renderers and places the camera on node1. Node1 is also made
	/// the target, so the following SetNode moves it into previous and blends from it to node2.
	/// </summary>
	void SetFromTo(string node1,string node2, float lerpDuration){
		Debug.Log("SetFromTo "+node1+" : "+node2);

		if(target!=null){
			previous = target;
			foreach(Renderer r in previous.renderersToDisable){
				r.enabled = true;
			}
		}

		int node1num = GetNodeNum(node1);
		previous = cameraNodes[node1num];
		target = previous;
		transform.position = previous.transform.position;
		transform.rotation = previous.transform.rotation;
		SetNode(node2,lerpDuration);
	}
	
	public void SetNode(string nodeName, float lerpDuration)
	{
		Debug.Log("setting node "+nodeName);
		SetNode(GetNodeNum(nodeName), lerpDuration);
	}

	/// <summary>
	/// Linear search by name. If any entry was destroyed, the list is rebuilt first; if the name is
	/// not found, the scene is rescanned and searched again. A name still missing recurses with the
	/// first node's name, which yields 0, so -1 comes back only when no nodes remain.
	/// </summary>
	int GetNodeNum(string nodeName){
		int n=0;
		foreach(CameraNode cam in cameraNodes){
			// Unity's == null is also true for destroyed objects.
			if(cam == null){
				FindAllNodes();
				break;
			}
		}
		foreach(CameraNode cam in cameraNodes){
			if(cam != null){
				if(cam.name==nodeName){
					Debug.Log("found node "+nodeName+" : "+n);
					return n;
				}
				n++;
			}else{
				Debug.LogError("Null camera node even after re-finding nodes!");
			}
		}
		
		// re-look for nodes in case they've been instantiated
		FindAllNodes();
		n=0;
		foreach(CameraNode cam in cameraNodes){
			if(cam.name==nodeName){
				Debug.Log("found node "+nodeName+" : "+n);
				return n;
			}
			n++;
		}
		
		
		Debug.LogWarning("node not found : "+nodeName);
		if(cameraNodes.Length > 0){
			return GetNodeNum(cameraNodes[0].name);
		}else{
			Debug.LogWarning("no nodes found");
			FindAllNodes();
			return -1;
		}
	}
	/// <summary>
	/// Before the first call target is null, so previous stays null. Update then skips the blend
	/// and only snaps once endTime passes.
	/// </summary>
	private void SetNode(int nodeNum, float lerpDuration)
	{
		Debug.Log("SetNode "+nodeNum);
		if(target!=null){
			previous = target;
			foreach(Renderer r in previous.renderersToDisable){
				r.enabled = true;
			}
		}
		// With Time.time 10 and lerpDuration 1, endTime is 11.
		endTime = Time.time + lerpDuration;
		this.lerpDuration = lerpDuration;
		this.nodeNum = nodeNum;
		wasTransitioning = true;
		target = cameraNodes[nodeNum];
		Debug.Log("Target Name: "+target.name);
	}
	
	public void Update() {
		if (target != null) {
			// Blend fraction: at Time.time 10.25 with endTime 11 and duration 1, this is 1 - 0.75
			// = 0.25; SmoothStep turns that into 0.15625.
			float lerp = 1.0f - ( (endTime - Time.time) / lerpDuration);
			lerp = Mathf.Min(1.0f, lerp);

			if(lerp < 1.0f) {

				transitioning = true;
				// Linear has no case, so lerp stays unchanged.
				switch(moveMode) {
				case MoveMode.SmoothStep:
					lerp = Mathf.SmoothStep(0.0f,1.0f,lerp);
					break;
				case MoveMode.DoubleSmoothStep:
					lerp = Mathf.SmoothStep(0.0f,1.0f,Mathf.SmoothStep(0.0f,1.0f,lerp));
					break;
				}

				if(previous!=null && target!=null){
					transform.position = Vector3.Lerp( previous.position, target.position, lerp );
					transform.rotation = Quaternion.Slerp( previous.rotation, target.rotation, lerp );
					camera.fieldOfView = Mathf.Lerp(previous.fieldOfView, target.fieldOfView, lerp );
				}
				wasTransitioning = true;
			} else {
				transitioning = false;
				if(wasTransitioning) {
					// Parenting makes the camera follow camNode if it moves after arrival.
					transform.parent = target.camNode;
					transform.position = target.position;
					transform.rotation = target.rotation;
					camera.fieldOfView = target.fieldOfView;
					var renderersToDisable = target.renderersToDisable;
					foreach (var renderer in renderersToDisable){
						renderer.enabled = false;
					}
					wasTransitioning = false ; 
				}
			}
		}
		
		// cycle scene cams
		if(cameraNodes.Length > 0 && Input.GetKeyDown(KeyCode.C)){
			if(!startedPlayCam){
				StopCoroutine("Intro");
				StartPlayCam();
			}else{
				NextNode ();
			}
		}
	} // Update
	
	/// <summary>
	/// Steps forward with wraparound and skips nodes not flagged for cycling. With 5 nodes, cycle
	/// nodes at 0 and 1 and nodeNum 1, it passes 2, 3 and 4 and stops at 0.
	/// </summary>
	public void NextNode(){
		StopCoroutine("Intro");
		// Without a node flagged inlcludeInCycleCams there is nothing to cycle to.
		if(gameCameraNodes.Length == 0)
			return;
		
		nodeNum = (nodeNum+1)%cameraNodes.Length;
		while(!cameraNodes[nodeNum].inlcludeInCycleCams)
			nodeNum = (nodeNum+1)%cameraNodes.Length;
		Debug.Log("next node : "+nodeNum);
		if(cameraNodes[nodeNum]==null){
			// re-look for nodes in case they've been instantiated
			FindAllNodes();
			nodeNum = 0;
		}
		// Saved so that a later StartPlayCam returns to this node.
		PlayerPrefs.SetString("cam",cameraNodes[nodeNum].name);
		SetNode(nodeNum,1);
	}

}
