/*
 * Route sample: position, unit direction of travel, and fraction along the track. Copy also
 * carries over distanceFromStart, which the constructor leaves unset.
 */
using UnityEngine;

public class RoutePoint {
	public Vector3 position;
	public Vector3 direction;
	public float distanceFromStart;
	public float progress;
	
	public RoutePoint (Vector3 position, Vector3 direction, float progress){
		this.position = position;
		this.direction = direction.normalized;
		this.progress = progress;
	}
	
	public override string ToString () {
		return string.Format("Origin: {0}, Dir: {1})",position,direction);
	}
	
	public RoutePoint Copy (){
		RoutePoint rp = new RoutePoint(position, direction, progress);
		rp.distanceFromStart = distanceFromStart;
		return rp;
	}
}
