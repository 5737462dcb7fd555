/*
 * Bike selection preview. Left or right input cycles the static skinNum through 0 to 7, and
 * GameControl reads it when building the race. Each change re-skins this model, places it at
 * selectCarPrefab's pose with a random tilt, and resets the orbiting camera.
 */
using UnityEngine;

public class SelectCar : MonoBehaviour {

	public static int skinNum = 0;
	private CameraNode camNode;

	void Start () {
		camNode = GetComponentInChildren<CameraNode>();
		UpdateSkin();
		originalPosition = transform.position;
		// The camera node is unparented so its spin in Update ignores the bike's random tilt.
		camNode.transform.parent = null;
	}
	
	void UpdateSkin()
	{
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) {
			if(r.material.name.ToLower().Contains("quad")){
				r.material.mainTexture = GameControl.instance.skins[skinNum];
			}
		}
		
		transform.position = GameControl.instance.selectCarPrefab.position;
		transform.rotation = GameControl.instance.selectCarPrefab.rotation;
		// Adds a tilt of up to 15 degrees either way around the x and z axes.
		transform.Rotate(Random.value*30-15,0,Random.value*30-15);
		camAngle = 150;
		camNode.transform.rotation = Quaternion.Euler(0,camAngle,0); //reset camera rotation angle
		
		Camera.main.transform.position = transform.position;
		Camera.main.transform.Translate(-transform.forward*5);
		
		((MainCamera)FindObjectOfType (typeof(MainCamera))).SetNode(camNode.name,0);
	}
	
	/// <summary>
	/// Allows one skin step per press. The axis must return to 0 before the next step.
	/// </summary>
	private bool releasedKey;
	private Vector3 originalPosition;
	private float camAngle;
	
	void Update () {
		camNode.transform.rotation = Quaternion.Euler(0,camAngle,0);
		camAngle += 40 * Time.deltaTime;
		
		if(releasedKey){
			if(Input.GetAxis("Horizontal") > 0){
				skinNum++;
				skinNum %= 8;
				UpdateSkin();
				releasedKey = false;
			}
			if(Input.GetAxis("Horizontal") < 0){
				// Adding 8 before the modulo makes 0 wrap to 7 instead of going negative.
				skinNum--;
				skinNum+=8;
				skinNum%=8;
				UpdateSkin();
				releasedKey = false;
			}
		}else{
			if(Input.GetAxis("Horizontal") == 0){
				releasedKey = true;
			}
		}
		
	}
}
