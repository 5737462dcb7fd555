using UnityEngine;

public class CameraFogRotate : MonoBehaviour {
    public Color fogTowardsSun;
    public Color fogAwayFromSun;
    Light sun;
    public float multiply = 1;
	// Use this for initialization
	void Start () {
        sun = GameObject.Find("Sun").light;
	}
	
	// Update is called once per frame
	void Update () {
        float angle = Vector3.Angle(transform.forward, sun.transform.forward);
        // An angle of 0 means looking along the light, away from the sun, so it gives
        // fogAwayFromSun. An angle of 180 gives fogTowardsSun.
        float lerp = angle / 180;
        RenderSettings.fogColor = Color.Lerp(fogAwayFromSun, fogTowardsSun, lerp) * multiply;
	}
}
