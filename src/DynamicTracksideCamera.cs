/*
 * Runs a trackside camera that follows the last car in GameControl.cars. It sits beside the route
 * ahead of the car, watches it pass, and jumps ahead again once the car is 50 m beyond the spot.
 * Each jump picks a random side and height, steps through four zoom styles and sets a random tint
 * for AutoExposure. LateUpdate sets the zoom from distance and briefly drops into slow motion.
 */
using UnityEngine;

public class DynamicTracksideCamera : MonoBehaviour
{
    private RacerProgress target;
    private float iPos;

    private float targetNearFOV;
    private float targetFarFOV;

    private float lastRealTime;

    private int fovStyleIndex;

    private float startTime;

    private MainCamera cam;

    // Use this for initialization
    void Start ()
    {
        lastRealTime = 0.0f;

        cam = (MainCamera) FindObjectOfType(typeof(MainCamera));
        
        startTime = Time.time;
    }
    
    void Reposition()
    {
        float p = target.raceProgress;
        
        // Metres become route fractions by dividing by routeLength: 30 m on a 3000 m route is
        // 0.01.
        float checkDistance = 30.0f / Track.routeLength;
        iPos = p + checkDistance;
        
        RoutePoint point = Track.GetPoint(iPos);
        
        Vector3 sideways = new Vector3(point.direction.z, 0.0f, -point.direction.x);
        
        float cameraHeight = Random.value * 4.0f + 0.5f;
        
        Vector3 posFlat = point.position + Vector3.up*cameraHeight;
        
        // This reduces to a sideways offset of twice the route width extent, to a random side.
        Vector3 camDir = posFlat + sideways * (Random.value < 0.5f ? -1.0f : 1.0f) * Track.routeWidthExtent*2.0f - posFlat;
        
        Vector3 pos = posFlat + camDir;
        
        // Casts down from 100 m above to find ground within 200 m; with no hit the camera keeps
        // the height above the route point.
        Ray surfaceRay = new Ray(pos + Vector3.up*100.0f, -Vector3.up);
        
        RaycastHit surfaceHit;
        
        if(Physics.Raycast(surfaceRay, out surfaceHit, 200.0f)) {
            Debug.DrawRay(surfaceRay.origin, surfaceRay.direction*surfaceHit.distance,Color.green);
            DebugX.DrawMarker(surfaceHit.point,Color.yellow);
        
            pos = surfaceHit.point + Vector3.up * cameraHeight;
        } else {
            Debug.DrawRay(surfaceRay.origin, surfaceRay.direction*200.0f,Color.red);
        }
        
        transform.position = pos;

        // Styles are used in turn, 0 to 3 and back; the first two zoom in as the car moves away
        // and the last two widen.
        switch(fovStyleIndex) {
            case 0:
                targetNearFOV = 30.0f;
                targetFarFOV = 8.0f;
                break;
            case 1:
                targetNearFOV = 15.0f;
                targetFarFOV = 3.0f;
                break;
            case 2:
                targetNearFOV = 20.0f;
                targetFarFOV = 85.0f;
                break;
            case 3:
                targetNearFOV = 50.0f;
                targetFarFOV = 85.0f;
                break;
        }
        
        fovStyleIndex++;
        fovStyleIndex %= 4;
        
        Color aeCol = Color.black;
        switch(Random.Range(0,3)) {
            case 0: aeCol = Color.red; break;
            case 1: aeCol = Color.blue; break;
            case 2: aeCol = Color.green; break;
        }
        
        // Random red, blue or green shadow tint for the main camera's auto exposure.
        Camera.main.GetComponent<AutoExposure>().lowColorValues = aeCol*0.2f + Color.white*0.2f;
        Camera.main.GetComponent<AutoExposure>().highColorValues = Color.white*0.8f;
        
        cam.SetNode(name, 0.1f);
        
        transform.LookAt(target.transform.position);
    }
    
    void LateUpdate () {
        if(target != null) {
            float magTargetDist = (transform.position - target.transform.position).magnitude;
            
            // The view uses the near value at 10 m or closer and the far value at 40 m or beyond.
            float fovFactor = Mathf.InverseLerp(10.0f,40.0f,magTargetDist);
            
            Camera.mainCamera.fieldOfView = Mathf.Lerp(targetNearFOV, targetFarFOV, fovFactor);
            
            float diff = target.raceProgress - iPos;
            
            float backUp = 50.0f / Track.routeLength;
            float behindView = 2.0f / Track.routeLength; 
            
            bool doSlomo = false;

            // Slow motion covers the first 0.4 s of each 4-second cycle, only when zoomed below 30
            // degrees and at least 6 s after start.
            doSlomo = Mathf.Repeat(Time.time,4.0f) < 0.4f && (Camera.main.fieldOfView < 30.0f) && Time.time > startTime + 6.0f;
            
            // A step of 0 while paused (timeScale 0) leaves the pause in place.
            float slowTarg = Time.timeScale > 0.0f ? 999 : 0;

            if(doSlomo) {
                Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0.1f, slowTarg);
                // At timeScale 0.1 a 0.002 step gives 0.1 / 0.002 = 50 physics steps per real
                // second, the same as 1 / 0.02 at full speed.
                Time.fixedDeltaTime = Mathf.MoveTowards(Time.fixedDeltaTime, 0.002f, slowTarg);
            } else {
                Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1.0f, slowTarg);
                Time.fixedDeltaTime = Mathf.MoveTowards(Time.fixedDeltaTime, 0.02f, slowTarg);
            }
            
            lastRealTime = Time.realtimeSinceStartup;
 
            transform.LookAt(target.transform.position);
            
            // diff turns positive once the car passes the camera point, so a new spot comes after
            // about 80 m of travel.
            if  (diff > backUp) {
                //...if we're over x metres behind reposition
                Reposition();
            }
        } else {
            if(GameControl.cars.Length > 0) {
                target = GameControl.cars[GameControl.cars.Length-1].GetComponent<RacerProgress>();
                Reposition();
            }
        }
    }
}
