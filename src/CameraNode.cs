/*
 * Drives a chase-camera rig for the object it sits on: Start builds an unparented pivot with an
 * ideal-position child and a shake child beneath that, and UpdateCam moves them each step. The
 * pivot follows the target's position and heading, the ideal node sits behind it and aims the
 * view, and the shake node adds Perlin sway, squared judder, orbit pan and lean, and optional
 * device tilt on top. Callers read the final pose through position, rotation and camNode, which
 * all return the shake node, so they need Start to have run first. updateMethod picks which Unity
 * callback calls UpdateCam, or none when Manual.
 */
using UnityEngine;

public class CameraNode : MonoBehaviour
{
    public enum UpdateMethod
    {
        Auto,
        AutoLate,
        AutoFixed,
        Manual
    }

    Transform target;
    Transform pivot;
    Transform ideal;
    Transform shakeNode;


    public float dollyDistance = 0f;
    public float craneDistance = 0f;
    public float tiltAngle = 0f;
    public bool followTargetTilt = false;
    public bool avoidIntersection = false;

    Vector3 lastTargetPosition;
    Quaternion targetRotation;
    public bool followVelocity; // Look to position in front of us.
    public float swayMoveAmount;
    public float swayTiltAmount;
    /// <summary>
    /// Seeded randomly in Start so several nodes don't sway in step; it grows each step by time
    /// scaled by speed and is used as the noise input.
    /// </summary>
    float swayAccumulator;
    public float judderMoveAmount;
    public float judderTiltAmount;
    float judderAccumulator;

    public float rotationPan;
    public float rotationLean;
    public bool leanWithDeviceTilt;

    public Renderer[] renderersToDisable = null;
    Perlin perlin;
    float rotationPanY;
    float rotationLeanZ;
    float rotationPanYV;
    float rotationLeanZV;
    float deviceTiltVelocity;
    float deviceTilt;

    /// <summary>
    /// These multiply deltaTime to form Lerp and Slerp factors, which Unity clamps to 1, so the
    /// large defaults make the rig snap: 0.016 × 99999 is about 1600, clamped to 1.
    /// </summary>
    public float rotationSpeedXY = 99999.0f;
    public float rotationSpeedZ = 99999.0f;
    public float movementSpeed = 99999.0f;

    public bool inlcludeInCycleCams = true;

    public Vector3 position
    {
        get
        {
            return shakeNode.position;
        }
    }

    public Quaternion rotation
    {
        get
        {
            return shakeNode.rotation;
        }
    }

    public Transform camNode
    {
        get
        {
            return shakeNode;
        }
    }

    Vector3 targetUp = Vector3.up;

    /// <summary>
    /// Hysteresis flag for UpdateCam: it starts true and switches between aiming along the velocity
    /// and aiming along the target's forward axis.
    /// </summary>
    private bool followingVelocity = true;
    public float followVelocityThreshold = 2f;

    public float swaySpeedBase = 0.3f;
    public float swaySpeedVelocityFactor = 0.1f;

    public float judderSpeedBase = 0.3f;
    public float judderSpeedVelocityFactor = 0.1f;

    public float fieldOfView = 65;

    Vector3 lastPosition = Vector3.zero;
    Vector3 lastFlatForward = Vector3.zero;

    public UpdateMethod updateMethod = UpdateMethod.AutoLate;

	// Use this for initialization
	void Start ()
    {
        judderAccumulator = Random.Range(0f, 1000f);
        swayAccumulator = Random.Range(0f, 1000f);
        perlin = new Perlin();

        // The pivot has no parent, so it follows the target only through UpdateCam and not through
        // the hierarchy.
        pivot = new GameObject("temp cam pivot: " + name).transform;
        pivot.parent = null;
        
        ideal = new GameObject("temp cam ideal pos: " + name).transform;
        ideal.parent = pivot;

        shakeNode = new GameObject("temp cam shakeNode: " + name).transform;
        shakeNode.parent = ideal;
        
        ideal.localPosition = new Vector3(0f, 0f, -dollyDistance);
        ideal.localRotation = Quaternion.identity;

        shakeNode.localPosition = Vector3.zero;
        shakeNode.localRotation = Quaternion.identity;

        target = transform;

        lastTargetPosition = target.position;
        targetRotation = Quaternion.LookRotation(target.forward, Vector3.up);
	}

    void LateUpdate()
    {
        if(updateMethod == UpdateMethod.AutoLate)
            UpdateCam(Time.deltaTime);
    }

    void FixedUpdate()
    {
        if (updateMethod == UpdateMethod.AutoFixed)
            UpdateCam(Time.fixedDeltaTime);
    }

    void Update()
    {
        if (updateMethod == UpdateMethod.Auto)
            UpdateCam(Time.deltaTime);
    }

    public void UpdateCam(float deltaTime)
    {
        // A zero step would divide by zero in the velocity below, so paused or zero-length steps
        // leave the whole rig unchanged.
        if (deltaTime > 0)
        {
            float currentSpeed = 0;
            float orbitAngleDelta = 0;

            Vector3 posDelta = (target.position - lastTargetPosition) / deltaTime;
            currentSpeed = posDelta.magnitude;

            if (!followTargetTilt)
            {
                posDelta.y = 0;
            }

            // Switching back needs twice the threshold, so the heading doesn't flicker near one
            // speed: with a threshold of 2 it follows velocity until speed drops to 2 or below,
            // then uses the target's forward until speed goes above 4.
            if (followingVelocity)
            {
                if (posDelta.magnitude > followVelocityThreshold)
                {
                    targetRotation = Quaternion.LookRotation(posDelta, Vector3.up);
                }
                else
                {
                    followingVelocity = false;
                }
            }
            else
            {
                Vector3 lookVector = target.forward;
                if (!followTargetTilt)
                {
                    lookVector.y = 0;
                }
                targetRotation = Quaternion.LookRotation(lookVector, Vector3.up);
                if (posDelta.magnitude > followVelocityThreshold * 2)
                {
                    followingVelocity = true;
                }
            }

            lastTargetPosition = target.position;


            pivot.position =
                Vector3.Lerp(
                    pivot.position,
                    target.position + new Vector3(0, craneDistance, 0),
                    deltaTime * movementSpeed
                    );

            pivot.rotation =
                Quaternion.Slerp(
                    pivot.rotation,
                    targetRotation,
                    deltaTime * rotationSpeedXY
                    );

            // angle detailsfrom pivot to target
            orbitAngleDelta = Mathf.DeltaAngle(pivot.rotation.eulerAngles.y, target.rotation.eulerAngles.y);

            ideal.localPosition = new Vector3(0f, 0f, -dollyDistance);

            targetUp = Vector3.Slerp(
                    targetUp,
                    target.up,
                    deltaTime * rotationSpeedZ
                    );

            // With a dolly distance the ideal node looks back at the pivot; with none it sits on
            // the pivot and looks at a point one unit ahead of the target.
            if (dollyDistance > 0)
            {
                ideal.transform.LookAt(pivot.position, targetUp);
            }
            else
            {
                ideal.transform.LookAt(target.position + target.forward, targetUp);
            }

            ideal.transform.Rotate(tiltAngle, 0f, 0f, Space.Self);

            // --------------- SHAKE NODE calculations ---------------
            swayAccumulator += deltaTime * (swaySpeedBase + (swaySpeedVelocityFactor * currentSpeed));
            float swayMoveX = perlin.Noise(swayAccumulator) * swayMoveAmount;
            float swayMoveZ = perlin.Noise(swayAccumulator + 100f) * swayMoveAmount;
            float swayMoveTilt = perlin.Noise(swayAccumulator + 200f) * swayTiltAmount;
            float swayMovePan = perlin.Noise(swayAccumulator + 400 ) * swayTiltAmount;


            judderAccumulator += deltaTime * (judderSpeedBase + (judderSpeedVelocityFactor * currentSpeed));
            float judderMoveX = perlin.Noise(judderAccumulator);
            // Squaring the noise makes each judder term zero or positive, so judder pushes one way
            // with sharp spikes rather than swinging both ways like sway.
            judderMoveX = judderMoveX * judderMoveX * judderMoveAmount;
            float judderMoveZ = perlin.Noise(judderAccumulator + 100f);
            judderMoveZ = judderMoveZ * judderMoveZ * judderMoveAmount;
            float judderMoveTilt = perlin.Noise(judderAccumulator + 200f);
            judderMoveTilt = judderMoveTilt * judderMoveTilt * judderTiltAmount;
            float judderMovePan = perlin.Noise(judderAccumulator +300);
            judderMovePan = judderMovePan * judderMovePan * judderTiltAmount;
            float judderMoveRoll = perlin.Noise(judderAccumulator + 400);
            judderMoveRoll = judderMoveRoll * judderMoveRoll * judderTiltAmount;

            // The smooth time is half a frame, so pan and lean settle on rotationPan or
            // rotationLean times the orbit gap almost at once.
            rotationPanY = Mathf.SmoothDamp(
                rotationPanY,
                rotationPan * orbitAngleDelta,
                ref rotationPanYV,
                deltaTime * 0.5f, Mathf.Infinity, deltaTime
                );

            rotationLeanZ = Mathf.SmoothDamp(
                rotationLeanZ,
                rotationLean * orbitAngleDelta,
                ref rotationLeanZV,
                deltaTime * 0.5f, Mathf.Infinity, deltaTime
                );

            if (leanWithDeviceTilt)
            {
                Vector3 dir = XInput.acceleration;
                // Reads the roll of the acceleration vector in degrees from its x and y parts; it
                // is smoothed over 0.1 s and then clamped to ±45 degrees.
                float tilt = -Mathf.Atan2(-dir.y, -dir.x) * Mathf.Rad2Deg;

                deviceTilt = Mathf.SmoothDamp(deviceTilt, tilt, ref deviceTiltVelocity, .1f, Mathf.Infinity, deltaTime);
                deviceTilt = Mathf.Clamp(deviceTilt, -45f, 45f);
            }
            else
            {
                deviceTilt = 0.0f;
            }

            // Sway and judder move the shake node only in its local x and y, leaving the distance
            // along the view axis unchanged.
            shakeNode.localPosition =
                new Vector3(
                    swayMoveX + judderMoveX,
                    swayMoveZ + judderMoveZ,
                    0);

            shakeNode.localRotation = Quaternion.Euler(
                swayMoveTilt + judderMoveTilt,
                rotationPanY + judderMovePan,
                deviceTilt + swayMovePan + rotationLeanZ + judderMoveRoll);
        }
    }
}
