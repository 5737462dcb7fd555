/*
 * Drives a car along the shared route: each frame it samples a route point about 1.5 seconds of
 * travel ahead and shifts it sideways by a slowly wandering sway. It then turns the angle and
 * speed errors into steering and throttle. Only AI cars copy the result into Car.input. A static
 * counter gives AI cars ids at Awake, and these ids set a per-car speed bonus and a parked revving
 * rhythm.
 */
using UnityEngine;

public class AICarInput : MonoBehaviour
{
    [HideInInspector]
    public float swayAngle;

    private Car car;
    private RacerProgress progress;

    private float swayWidth;

    public float pathSteer;

    private RacerProgress playerProgress;

    public Vector2 input;
    
    public float speedModifier = 1f;
    
    /// <summary>
    /// Shared by every instance; OnDisable sets it back to 0, so cars that wake later are numbered
    /// from 0 again.
    /// </summary>
    public static int idCounter = 0;

    public float addSpeedModifierByID = 0.1f;

    public float angleCorrect;
    public float tiltCorrect;
    public float rollCorrect;

    private Track track;

    void OnDisable()
    {
        idCounter = 0;
    }

    void Awake()
    {
        car = GetComponent<Car>();
        progress = GetComponent<RacerProgress>();

        if(!this.car.isHumanPlayer)
            car.id = idCounter++;
            
        // Random starting phase so AI cars do not weave in step.
        swayAngle = Random.Range(0.0f, 100.0f);
    }

    // Use this for initialization
    void Start ()
    {
        track = (Track) FindObjectOfType(typeof(Track));

        playerProgress = RacerProgress.playerProgress;

        swayWidth = track.trackWidth * 0.5f;
        
        if(!car.isPlayer) {
        foreach(CameraNode cameraNode in this.GetComponentsInChildren<CameraNode>()) {
            Destroy(cameraNode.gameObject);
        }
        }
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Look-ahead as a route fraction: at 20 m/s on a 3000 m route it adds 30/3000 = 0.01.
        float p = progress.lapProgress + car.speed*1.5f / Track.routeLength;
        
        RoutePoint point = Track.GetPoint(p);
        Vector3 toPoint = point.direction;
        toPoint.y = 0.0f;
        
        Vector3 toPointLocal = transform.InverseTransformDirection(toPoint);
        toPointLocal.y = 0.0f;
        
        angleCorrect = Mathf.Atan2(toPointLocal.x, toPointLocal.z) * Mathf.Rad2Deg;
        rollCorrect = -Mathf.Atan2(transform.right.y, transform.up.y) * Mathf.Rad2Deg;
        tiltCorrect = -Mathf.Atan2(-transform.forward.y + rigidbody.velocity.y*0.05f, transform.up.y - rigidbody.velocity.y*0.05f) * Mathf.Rad2Deg;
        
        if(!car.isHumanPlayer) {
            swayAngle += Time.deltaTime * 0.2f;
            // Sway advances 0.2 radians a second, a full weave about every 31 seconds, between
            // plus and minus half the track width.
            pathSteer = Mathf.Sin(swayAngle) * swayWidth;
        
        
        
            if(Random.value < 0.005f) {
                //short random swerves
                swayAngle += Random.Range(0.0f,6.2f);
            }
        }
        
        if(pathSteer != 0.0f) {
            Vector3 sideways = new Vector3(point.direction.z, 0.0f, -point.direction.x);
        
            point.position += sideways * pathSteer;
        }
        
        float heading = Mathf.Atan2(transform.forward.z, transform.forward.x) * Mathf.Rad2Deg;
        
        Vector3 toward = point.position - transform.position;
        
        float pointAngle = Mathf.Atan2(toward.z, toward.x) * Mathf.Rad2Deg;
        
        float pDirAngle = Mathf.Atan2(point.direction.z, point.direction.x) * Mathf.Rad2Deg;
        
        float diffAngle = Mathf.DeltaAngle(heading, pointAngle);
        
        float diffAngleAbs = Mathf.Abs(Mathf.DeltaAngle(heading, pDirAngle));
        
        //blah this is boring, slide into corners when the heading is off the facing of route
        float speedSlideMax = 80.0f;

        float speedTarget = car.maxSpeed;
        
        if(playerProgress != null) {
            if(!car.isHumanPlayer) {
                // Rubber-banding: more than 0.05 race progress ahead of the player drops the
                // target to 40% of top speed, and more than 0.1 behind raises it to 150%.
                if(progress.raceProgress > playerProgress.raceProgress+0.05f) {
                    speedTarget = car.maxSpeed*0.4f;
                } else if(progress.raceProgress < playerProgress.raceProgress-0.1f) {
                    speedTarget = car.maxSpeed*1.5f;
                } else {
                    speedTarget = car.maxSpeed;
                }
            }
        } else {
            speedTarget = car.maxSpeed;
        }
        
        float slideSpeed = speedTarget*0.3f;
        
        // Heading error against the route slows the target linearly to 30% at 80 degrees and
        // beyond; at 40 degrees it is 65%.
        float targetSlideSpeed = Mathf.Lerp(speedTarget, slideSpeed, diffAngleAbs / speedSlideMax);

        // With the default 0.1 and idCounter at 3, car 0 gets speedModifier plus 0.3 and car 2
        // plus 0.1.
        targetSlideSpeed *= speedModifier + addSpeedModifierByID*(idCounter-car.id);

        float spinMod = car.speed < 0.0f ? -1.0f : 1.0f;
        
        // The sign flips because atan2(z, x) grows counterclockwise seen from above; about 33
        // degrees of error gives full lock, and spinMod reverses it when rolling backwards.
        input.x = Mathf.Clamp(-diffAngle*0.03f * spinMod, -1.0f, 1.0f);
        input.y = Mathf.Clamp((targetSlideSpeed-car.speed) * 0.05f, -1.0f, 1.0f);
        
        if(car.parked) {
            // Six-second cycle with throttle on during 0–3 and 4–5; each id shifts the phase and
            // speeds the cycle by 11%, so parked cars rev out of step.
            float tt = Mathf.Repeat((Time.time + car.id) * (1.0f + car.id*0.11f), 6.0f);
            
            if(tt < 3.0f || (tt > 4.0f && tt < 5.0f))
                input.y = 1.0f;
            else
                input.y = 0.0f;
        }
        
        if(!car.isHumanPlayer)
            car.input = input;
    }
}
