/*
 * Simulates a wheeled car from an input vector, where x steers and y drives or brakes. Start
 * attaches a Wheel to every child whose name contains "wheel" and marks front-left and front-right
 * ones for steering. It also sets up engine audio and emitters and derives top speed from the last
 * gear. FixedUpdate turns average wheel rpm into speed, then picks torque, gear, brake, a
 * speed-dependent steering angle and the sound. While parked the engine only revs and all wheels
 * brake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Car : MonoBehaviour
{
    private List < Wheel > wheels = new List < Wheel > ();
    private List < Wheel > driveWheels = new List < Wheel > ();
    private List < Wheel > steerWheels = new List < Wheel > ();

    public float engineMaxRPM = 6000.0f;
    public float maxMotorTorque = 50.0f;
    public float maxBrakeTorque = 10.0f;

    private ParticleEmitter []driveParticles;
    private float []driveParticleEmitRates;
    public float steerRangeLowSpeed = 30.0f;
    public float steerRangeHighSpeed = 5.0f;
    public float steerSpeed = 1.0f;

    private float steerAngle = 0.0f;

    /// <summary>
    /// Ratios of wheel rpm to engine rpm, lowest gear first; the last one sets maxSpeed.
    /// </summary>
    private float[]gears = new float[] {0.02f,0.06f,0.10f,0.14f,0.17f};

    public float engineAudioRevs = 3000.0f;

    public AudioClip throttleClip;
    public AudioClip coastClip;

    public float globalGearScale = 0.7f;

    public bool useSound = true;

    private AudioSource throttleAudioSource;
    private AudioSource coastAudioSource;

    public bool parked = true;

    private float driveWheelRadius;
    private float driveWheelCircumference;
    [HideInInspector]
    public float maxSpeed;
    [HideInInspector]
    public float speed;

    public int nitros;
    public float boostTime;

    public bool isPlayer;
    public bool isHumanPlayer;
    public int id = 0;

    public AnimationCurve engineTorqueCurve;

    private bool onGround;

    public Vector2 input = new Vector2();
    
    private int gear = 0;


    public bool muteSound = false;

    // Use this for initialization
    void Start () {
        //get all wheels (transforms whose name contains "wheel" (ignoring case)) on this object and its children
        foreach (Transform child in this.GetComponentsInChildren < Transform > ()) {
        string childName = child.name.ToLower();
        if (childName.Contains("wheel")) {
                Wheel wheel = child.gameObject.AddComponent < Wheel > ();
                // Every wheel found is a drive wheel; driveWheelRadius ends up as the last wheel's
                // radius.
                driveWheels.Add(wheel);
                driveWheelRadius = wheel.radius;
                // Names are compared lower-cased, so "Wheel FL" also matches.
                if(childName.EndsWith(" fl") || childName.EndsWith(" fr")) {
                    //add to list of steer wheels
                    steerWheels.Add(wheel);
                }
                wheels.Add(wheel);
            }
        }
        
        if(useSound) {
            throttleAudioSource = gameObject.AddComponent<AudioSource>();
            throttleAudioSource.clip = throttleClip;
            throttleAudioSource.loop = true;
            throttleAudioSource.volume = 0.0f;
            throttleAudioSource.minDistance = 5.0f;
            throttleAudioSource.maxDistance = 800.0f;
    
            coastAudioSource = gameObject.AddComponent<AudioSource>();
            coastAudioSource.clip = coastClip;
            coastAudioSource.loop = true;
            coastAudioSource.volume = 1.0f;
            coastAudioSource.minDistance = 5.0f;
            coastAudioSource.maxDistance = 800.0f;
                
            throttleAudioSource.Play();
            coastAudioSource.Play();
        }

        if(useSound && muteSound) {
            coastAudioSource.volume = 0.0f;
            throttleAudioSource.volume = 0.0f;
        }
        
        driveParticles = GetComponentsInChildren<ParticleEmitter>();
        driveParticleEmitRates = new float[driveParticles.Length];
        
        for(int d = 0; d < driveParticles.Length; d++) {
            // Kept per index so Update can scale each emitter from its original rate.
            driveParticleEmitRates[d] = driveParticles[d].minEmission;
        }
        
            driveWheelCircumference = driveWheelRadius * 2.0f*Mathf.PI;
            
            // With the defaults and a 0.35 m wheel: 6000 × 0.17 × 0.7 = 714 wheel rpm, times a 2.2
            // m circumference is about 1570 m a minute, roughly 26 m/s.
            maxSpeed = engineMaxRPM * gears[gears.Length-1] * driveWheelCircumference * globalGearScale / 60.0f;
            Debug.Log("top speed: " + maxSpeed + " m/s (" + maxSpeed*2.2369f + "mph)");
    }
    
    public void Reset() {
        //just reset progress
        GetComponent<RacerProgress>().Reset(true);
    }
    
    void FixedUpdate () {
        float avgDriveRPM = 0.0f;
        onGround = false;
        
        foreach(Wheel wheel in driveWheels) {
            avgDriveRPM += wheel.rpm;
            
            if(wheel.onGround) {
                onGround = true;
            }
        }
        
        avgDriveRPM /= driveWheels.Count;
        // Rpm times circumference gives metres per minute, hence the divide by 60; it is negative
        // when the wheels turn backwards.
        speed = avgDriveRPM * driveWheelCircumference / 60.0f;
    
        // 0 at rest and 1 at maxSpeed and above; used only for the steering range.
        float throttle = Mathf.InverseLerp(0.0f, maxSpeed, speed);
        
        float motorTorque = 0.0f;
        
        float brakeTorque = 0.0f;
        
        if(parked) {
            float targetEngineRpm = Mathf.Clamp01(input.y) * engineMaxRPM;
            
            // Parked revving climbs quickly and falls slowly, with no torque to the wheels and
            // double brake torque.
            if(targetEngineRpm > engineRpm) {
                engineRpm = Mathf.Lerp(engineRpm, targetEngineRpm, Time.deltaTime*6.0f);
            } else {
                engineRpm = Mathf.Lerp(engineRpm, targetEngineRpm, Time.deltaTime*0.5f);
            }
            
            motorTorque = 0.0f;
            brakeTorque = maxBrakeTorque*2.0f;
        } else {
            
            // Engine rpm implied by wheel rpm in the current gear: 300 wheel rpm in gear 2 (0.10 ×
            // 0.7 = 0.07) gives about 4286 rpm, 71% of the default maximum.
            engineRpm = avgDriveRPM / (gears[gear]*globalGearScale);
            
            float rpm01FromGearScale = Mathf.InverseLerp(0.0f, engineMaxRPM, engineRpm);
            
            float torqueScale = engineTorqueCurve.Evaluate(rpm01FromGearScale);

            // Drive torque goes out only when input pushes the way the car already moves or from a
            // standstill, so a negative input at zero speed reverses.
            if( (input.y > 0.0f && speed >= 0.0f) || (input.y < 0.0f && speed <= 0.0f)) {
                motorTorque = torqueScale * maxMotorTorque * input.y;
            
                // Shifts need a wheel on the ground: up above 95% rpm and down below 30% while
                // driving, and down only below 10% while coasting or braking.
                if(rpm01FromGearScale > 0.95f && gear < gears.Length-1 && onGround) {
                    gear++;
                }
                
                if(rpm01FromGearScale < 0.3f && gear > 0 && onGround) {
                    gear--;
                }
            } else if(rpm01FromGearScale < 0.1f && gear > 0 && onGround) {
                gear--;
            }

        
            // Input against the direction of travel brakes in proportion to its size.
            if( (input.y < 0.0f && speed > 0.0f) || (input.y > 0.0f && speed < 0.0f)) {
                brakeTorque = maxBrakeTorque * Mathf.Abs(input.y);
            }
        }
    
        foreach(Wheel d in driveWheels) {
            d.motorTorque = motorTorque;
        }
        
        foreach(Wheel w in wheels) {
            w.brakeTorque = brakeTorque;
        }
        
        // Eases out: at half top speed this gives 0.75, so the steering range is 30 + (5 − 30) ×
        // 0.75 = 11.25 degrees with the defaults.
        float speedFactor = 1.0f - (1.0f - throttle)*(1.0f - throttle);
        
        float range = Mathf.Lerp(steerRangeLowSpeed, steerRangeHighSpeed, speedFactor);
        
        // Turning back across centre moves three times faster.
        float steerMod = (steerAngle > 0.0f && input.x < 0.0f) || (steerAngle < 0.0f && input.x > 0.0f) ? 3.0f : 1.0f;
    
        // steerSpeed is in full locks a second, so 1 reaches a 30 degree lock in one second.
        float wAngle = input.x * range;
        steerAngle = Mathf.MoveTowards(steerAngle, wAngle, steerSpeed * range * steerMod * Time.deltaTime);

        foreach(Wheel sw in steerWheels) {
            sw.steerAngle = steerAngle;
        }

        if(useSound) {
            if(!muteSound) {
                // The throttle and coast loops crossfade, rising at 8 per second and easing back
                // at 3.
                if(Mathf.Abs(motorTorque) > 0.0f || (parked && input.y > 0.0f)) {
                    throttleAudioSource.volume = Mathf.MoveTowards(throttleAudioSource.volume, 1.0f, Time.deltaTime*8.0f);
                    coastAudioSource.volume = Mathf.MoveTowards(coastAudioSource.volume, 0.0f, Time.deltaTime*8.0f);
                } else {
                    throttleAudioSource.volume = Mathf.MoveTowards(throttleAudioSource.volume, 0.0f, Time.deltaTime*3.0f);
                    coastAudioSource.volume = Mathf.MoveTowards(coastAudioSource.volume, 1.0f, Time.deltaTime*3.0f);
                }
            } else {
                throttleAudioSource.volume = 0.0f;
                coastAudioSource.volume = 0.0f;
            }
            
            // At the default 3000 audio revs, 6000 engine rpm plays both loops at double pitch.
            throttleAudioSource.pitch = engineRpm / engineAudioRevs;
            coastAudioSource.pitch = engineRpm / engineAudioRevs;
        }
    }
    
    /// <summary>
    /// Kept between physics steps so the parked lerp continues from the last value.
    /// </summary>
    private float engineRpm;
    
    void Update () {
        // Set every frame to a point low and slightly back in local space.
        rigidbody.centerOfMass = new Vector3(0, -0.8f, -0.2f);
        
        float inputForParticles = Mathf.Abs(input.y);
        
        // Emitters run only on the ground and not parked, scaled by the size of the throttle
        // input.
        float totalParticlesFactor = inputForParticles * (onGround && !parked ? 1.0f : 0.0f);
        
        for(int d = 0; d < driveParticles.Length; d++) {
            driveParticles[d].minEmission = driveParticleEmitRates[d] * totalParticlesFactor;
            driveParticles[d].maxEmission = driveParticleEmitRates[d] * totalParticlesFactor;
        }
    }
}
