using UnityEngine;
using System.Collections.Generic;

public class Track : MonoBehaviour {

	/// <summary>
	/// Shared by every racer. Cleared when the track is disabled.
	/// </summary>
	public static Vector3[] routePoints;
	public static float routeLength;
	public static float routeWidthExtent;
	
	public int groundLayerMask;
	public int groundLayer;
	public Transform itemPrefab;
	public float trackWidth;
	private bool ignition;
	
	/// <summary>
	/// routeLength is summed with += in Awake, so it must be zeroed here or a reloaded scene
	/// doubles it.
	/// </summary>
	void OnDisable(){
		routePoints = null;
		routeLength = 0;
	}

	void Awake() {

		groundLayer = LayerMask.NameToLayer("Ground");
		groundLayerMask = 1 << groundLayer;

		var v = new List<Vector3>();

		var hasNext = true;
		var markNum = 1;
		var lastPoint = Vector3.zero;
		while(hasNext){

			// Markers are read in order as "Track Marker 01", "02" and so on, up to the first
			// missing number.
			var child = GameObject.Find("Track Marker " + markNum.ToString("00"));
			if(child != null){

				//very close trackpoints sometimes cause buggy behaviour due to not enough datapoints, so omit those
				if((child.transform.position - lastPoint).magnitude > 0.1f){
					v.Add(child.transform.position);
					child.active = false; //prevent drawing of lineRender
					child.layer = LayerMask.NameToLayer("Ignore Raycast");//so people can't drive on the markers
					lastPoint = child.transform.position;
					markNum++;
				}else{
					DebugX.Log("Omitted track marker "+markNum);
					markNum++;
				}

			} else {

				hasNext = false;

			}
		}
		
		if(v.Count < 2){
			//Using sample data, an oval
			DebugX.Log("no routepoints set up. use some placeholder points in an oval");
			v = new List<Vector3>();
			for(float j=0;j<Mathf.PI*2;j+=0.1f){
				var p = new Vector3(Mathf.Sin(j) * 50, 0, Mathf.Cos(j) * 150);
				v.Add(p);
			}
		}
		
		//remove last if same as first
		if((v[0]-v[v.Count-1]).magnitude<0.1f){
			v.RemoveAt(v.Count-1);
		}
		
		routePoints = v.ToArray();
		DebugX.Log("found "+v.Count+" track markers");
		
		//calculate track length
		for(int i=0;i<routePoints.Length;i++){
			var from = routePoints[i];
			var to = routePoints[(i+1)%routePoints.Length];
			var dif = to-from; //getting difference between routepoints
			var mag = dif.magnitude; //lenght of route difference
			routeLength += mag;
		} 
		DebugX.Log("track total length "+routeLength);


		//align track markers to track
		for(int i=0;i<routePoints.Length;i++){
			Vector3 v0 = routePoints[i]; //getting the point
			// Drops each point onto the Ground layer from 1000 up. Points with no hit keep their
			// height.
			v0.y = 1000; //start the raycast from above
			RaycastHit hit;
			Ray r = new Ray(v0,-Vector3.up);
			if(Physics.Raycast(r,out hit,2000,groundLayerMask)){
				v0.y = hit.point.y;
				routePoints[i] = v0;
				DebugX.DrawMarker(v0,Color.magenta);
			}else{
				DebugX.Log("no surface hit for marker "+i);
			}
		}
		
		
		routeWidthExtent = trackWidth / 2;

	}
	
	public static Vector3 GetPosition(float i){
		return GetPoint(i,false).position;
	}
	public static RoutePoint GetPoint(float i){
		return GetPoint(i,true);
	}
	
	/// <summary>
	/// i is the fraction of the route length and wraps into [0,1). The direction is the segment
	/// vector, normalized by RoutePoint.
	/// </summary>
	public static RoutePoint GetPoint(float i, bool getDirection){
		//Get the point at the given fraction of the track
		
		i = Mathf.Repeat(i,1);
		
		float distance = 0;
		float fraction = 0.0f;
		int j = 0;
		
		Vector3 from = Vector3.zero;
		Vector3 to = Vector3.zero;
		
		bool found = false;
		
		for(j=0;j<routePoints.Length;j++){
			float prevDistance = distance;
			Vector3 v = routePoints[j];
			Vector3 next = routePoints[(j+1)%routePoints.Length]; //wraps around to the first point
			Vector3 normal = next-v;
			float mag = normal.magnitude;
			distance += mag;
			
			if((distance/routeLength) > i){
				from = v;
				to = next;
				// Converts the fraction of the whole track into the fraction within this segment.
				// For example, i of 0.3 on a segment spanning 0.25..0.35 gives 0.5.
				fraction = (i-(prevDistance/routeLength)) / (mag / routeLength);
				found = true;
				break;
			}
		}
		
		// Covers float rounding when i is at the very end of the route.
		if(!found){
			from = routePoints[routePoints.Length-1];
			to = routePoints[0];
			fraction = 1;
		}
		
		Vector3 pos = Vector3.Lerp(from,to,fraction);
		Vector3 direction = to - from;
		
		RoutePoint p = new RoutePoint(pos,direction,i);
		return p;
	}
	
	void InstantiateCoins() //for testing
	{
		float i = 0;
		int noOfInstantiation = 0;
		while(i<1){
			i += 0.005f;
			
			if(((int)(i*30)) % 2 == 1){
				
				RoutePoint rp = GetPoint(i, true);
				
				Vector3 parallel = new Vector3(rp.direction.z, rp.direction.y, -rp.direction.x);
				Instantiate(itemPrefab, rp.position + parallel * Random.value * trackWidth / 2, Random.rotation);
				noOfInstantiation++;
			}
		}
		Debug.Log("Instantiated "+noOfInstantiation+" items");
	}
}
