using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tracks each rider's fraction of the lap, lap count and race position, and respawns riders who
/// stop reaching checkpoints.
/// </summary>
public class RacerProgress : MonoBehaviour
{

	private Car car;
	public static RacerProgress playerProgress;
	

	public static List<RacerProgress> racers;

	public int lap;

	//Progress step is how much to trigger
	private float progressStepDistance = 2; //2 metre jumps
	/// <summary>
	/// The fraction of the lap that equals one 2 m step. It is set in Start because routeLength is
	/// known only after Track.Awake.
	/// </summary>
	private float progressStepI;

	public float lapProgress = 1;
	[HideInInspector]
	public RoutePoint progressCheckPoint;
	
	float resetTime;
	private float resetTimePeriod = 6; //if not reset after 6 seconds, reset
	
	private float startSpacing = 10;

	[HideInInspector]
	public float raceProgress;
	//Used to track if his race progress is higher than others'

	public int position; //What is his current position

	public bool highAccuracy = true;
	//enable high accuracy if you want to track position and lap of players exactly

	void Awake() {
		car = GetComponent<Car>();
		if(car.isPlayer){
			playerProgress = this;
		}
		if(racers == null){
			racers = new List<RacerProgress>();
		}
	}

	void Start()
	{
		progressStepI = (progressStepDistance/Track.routeLength);

		// the start index is evaluated by the id of each car:
		lapProgress = (1 - (startSpacing / Track.routeLength) * (car.id+2));
		// An even id gives -1 and an odd id gives +1, which sets the grid side and the sway
		// direction.
		int side = car.id % 2 * 2 - 1; //alternate sides of the track by changing sign (+ or -)

		GetComponent<AICarInput>().swayAngle = Mathf.PI/2 * side;

		resetTime = Time.time + resetTimePeriod;

		progressCheckPoint = Track.GetPoint(lapProgress);

		Reset(false, side * Track.routeWidthExtent);

		racers.Add(this);
	}
	
	//remove dead

	void OnDisable(){
		racers.Remove(this);
	}
	
	void Update()
	{
		//sort by race progress
		racers.Sort(new RacerProgressComparer());
		// The list is sorted in ascending progress, so the leader is last and gets position 1.
		position = racers.Count - racers.IndexOf(this);
		
		//do not reset overall if stopped racing
		if (car.parked) {
			resetTime = Time.time + resetTimePeriod;
		}

		// A negative dot product means the rider is past the checkpoint along the track direction.
		if (Vector3.Dot (progressCheckPoint.direction, progressCheckPoint.position - transform.position) < 0) {

			//If the vehicle has passed its progress marker...
			lapProgress += progressStepI;

			// Set before the lap wraps, so the value is continuous over the line.
			raceProgress = lapProgress + lap;
			if (lapProgress >= 1) {
				lapProgress = 0;
				lap++;
			}
			progressCheckPoint = Track.GetPoint (lapProgress);

			//Reset the timeout timer because we have passed a checkpoint
			resetTime = Time.time + resetTimePeriod;

		} else {

			//if we haven't touched a checkpoint before the reset timer expires, we are stuck and we need to be put back in the action
			if (Time.time > resetTime && !car.parked) {
				Reset (true);
			}
		}

	}

	public void Reset(bool increment) {
		Reset (increment, 0);
	}

	/// Returns a racer to their last known position, and sets the point that they're trying to reach.
	/// @param increment If true, the next waypoint will be the one after the current next waypoint.
	public void Reset(bool increment, float sideOffset) {

		if (progressCheckPoint != null) {
			if (increment) {
				lapProgress += progressStepI;

				progressCheckPoint = Track.GetPoint (lapProgress);
			}

			Vector3 vectorParallel = new Vector3 (-progressCheckPoint.direction.z, 0, progressCheckPoint.direction.x);
			//using the track direction as a vector to comput its perpendicular
			transform.position = progressCheckPoint.position + Vector3.up * 1.8f + vectorParallel * sideOffset;
			transform.rotation = Quaternion.LookRotation (progressCheckPoint.direction);
			// Gives a small push along the track. The direction is a unit vector, so the speed is
			// 1 m/s.
			rigidbody.velocity = progressCheckPoint.direction; 
			rigidbody.angularVelocity = Vector3.zero;
			resetTime = Time.time + resetTimePeriod;

		}

	}
}

public class RacerProgressComparer : IComparer<RacerProgress>
{
	public int Compare(RacerProgress a, RacerProgress b) {
		return a.raceProgress.CompareTo(b.raceProgress);
	}
}
