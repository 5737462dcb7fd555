/*
 * Orders RaycastHit values by distance, nearest first by default; passing false to the constructor
 * gives farthest first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaycastHitDistanceComparer : IComparer<RaycastHit> {
	bool nearestFirst=true;
	
	public RaycastHitDistanceComparer(){}
	
	public RaycastHitDistanceComparer(bool nearestFirst) {
		this.nearestFirst=nearestFirst;
	}
	
	public int Compare(RaycastHit a, RaycastHit b){	
		if ( nearestFirst ){
			if (a.distance>b.distance) return 1;
			else if (a.distance<b.distance) return -1;
			else return 0;
		} else {
			// The reversed mode swaps the signs, so equal distances still return 0.
			if (a.distance<b.distance) return 1;
			else if (a.distance>b.distance) return -1;
			else return 0;
		}
	}


}
