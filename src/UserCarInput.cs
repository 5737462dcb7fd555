/*
 * Turns keyboard and on-screen button input into the player car's steering and throttle each
 * frame. When the car is off the checkpoint line, when the AI's angleCorrect is large, or just
 * after a hit, it blends in steering from the AICarInput component. Start must run before Update,
 * because it fetches the Car, AICarInput, RacerProgress and Track and marks the car as the human
 * player. Item triggers add nitro charges, and spending one starts a boost and a camera change.
 */
using UnityEngine;
using System.Collections;

public class UserCarInput : MonoBehaviour {
	public float deviceTiltLevelThreshold = -20f;
	Car car;
	AICarInput myAI;

	Vector2 carInput;
	public float steerRouteWidth;
	public float steerSpeed;
	
	public static Vector3 deviceOrientationVector;
	RacerProgress progress;
	
	float deviceTilt;
	public AudioClip collectItemSound;
	public AudioClip engineSound;
	public AudioClip skidSound;
	public float assistAmount = .3f;
	Vector2 input = Vector2.zero;
	bool keyThrottle;
	public int startStage = 1;
	
	float collideAssistDuration = 1.5f;
	float collideAssistTime;
	
	float assistFactor;
	Track track;
	
	void OnEnable () {
	}
	
	void Start () {
		car = GetComponent<Car>();
		car.isPlayer = true;
		car.isHumanPlayer = true;
		myAI = GetComponent<AICarInput>();
		track = (Track) FindObjectOfType(typeof(Track));
		car.id = AICarInput.idCounter++;
		progress = GetComponent<RacerProgress>();
		Debug.Log ("User Car Input for "+ name +" enabled!");
	}

	void OnCollisionEnter(Collision col) {
		if(track != null && col.gameObject.layer != track.groundLayer) {
			// Hitting anything that isn't ground opens a 1.5 s window in which the assist fades
			// out linearly.
			collideAssistTime = Time.time + collideAssistDuration;
		}
	}


	void OnTriggerEnter(Collider col) {
		if(enabled && col.CompareTag("Item")) {
			AudioSource.PlayClipAtPoint(collectItemSound, transform.position);
			car.nitros++;
			Destroy(col.transform.root.gameObject);
		}
	}


	public void InputNitro() {
		if(car.nitros > 0 && car.boostTime < Time.time) {
			car.nitros--;
			// boostTime doubles as a cooldown, so another nitro is refused until those 3 s have
			// passed.
			car.boostTime = Time.time + 3;
			StartCoroutine(NitroCR());
		}
	}
	
	IEnumerator NitroCR() {
		MainCamera.instance.SetNode("BoostCamNode", 1f);
		yield return new WaitForSeconds(2f);
		MainCamera.instance.SetNode("TailCamNode", 3f);
	}

	public void InputAccelerate() {
		input.y = 1;

	}

	public void InputBrake() {
		input.y = -1;
	}

	public void ChangeCam() {
		MainCamera.instance.NextNode();
	}


	void Update () {
		CodeProfiler.Begin("UserCarInput");
		
		float h = Input.GetAxisRaw("Horizontal");
		input.x = Mathf.Clamp( h, -1, 1);
		float v = Input.GetAxisRaw("Vertical");
		// Space forces full throttle and overrides the vertical axis. Without a key held, the
		// throttle set by the on-screen controls is kept and eases back to zero below.
		if(Input.GetKey(KeyCode.Space)) {
			v = 1;
		}
		if(v != 0 || keyThrottle) {
			input.y = Mathf.Clamp( v, -1, 1);
		}
		keyThrottle = v != 0;

		
		RoutePoint p = progress.progressCheckPoint;
		float sl = Maths.SignedDistanceToLine2D( transform.position, p.position, p.direction.normalized);		
		assistFactor = 0;
		// Assist applies only when the steering input has the same sign as the signed distance
		// from the checkpoint line.
		if( ( sl<0f && input.x<0f) || ( sl>0f && input.x>0f)) {
			// For example, at half of routeWidthExtent from the line, sf is 0.5.
			float sf = Mathf.InverseLerp(0f, Track.routeWidthExtent, Mathf.Abs(sl));
			assistFactor = Mathf.Max(assistFactor, sf);
		}
		
		if(Mathf.Abs(myAI.angleCorrect)>20f) {
			float af = Mathf.InverseLerp(0f, 45f, Mathf.Abs(myAI.angleCorrect));
			assistFactor = Mathf.Max(assistFactor, af);
		}

		if(collideAssistTime>Time.time) {
			// The remaining time gives a factor that falls from 1 to 0; with 0.75 s of 1.5 s left
			// it is 0.5. pathSteer receives sl only outside this window.
			assistFactor = Mathf.Max(assistFactor, Mathf.InverseLerp(0,collideAssistDuration, collideAssistTime-Time.time));
		} else {
			myAI.pathSteer = sl;
		}
		
		if(assistFactor>0) {
			float x = myAI.input.x;
			// With assistAmount .3 and a factor of 1, the steering moves 30% of the way toward the
			// AI's steering.
			input.x = Mathf.Lerp(input.x, x, assistFactor*assistAmount);
		}

		if(Input.GetKeyDown("r")) {
			car.Reset();
		}
		
		car.input = input;
		// Decay happens after the value is handed to the car, so a button press fades over time,
		// while a held key sets it again every frame.
		input.y = Mathf.Lerp(input.y, 0, Time.deltaTime);
		CodeProfiler.End("UserCarInput");
	}
}
