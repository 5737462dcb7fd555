/*
 * Wraps a WheelCollider that is created at runtime. Awake inserts a new parent node at the wheel's
 * pose, moves the visible wheel under it, and sizes the collider from the mesh bounds with fixed
 * suspension and friction. The properties forward torque and steering to that collider. Update
 * places the visible wheel at the ground contact height and spins it from rpm.
 */
using UnityEngine;

public class Wheel : MonoBehaviour {
	Transform wheelNode;
	public WheelCollider wheelCollider;
	
	public float rpm {
		get { return wheelCollider.rpm; } 
	}

	public float radius {
		get { return wheelCollider.radius; } 
	}

	public float motorTorque {
		set { wheelCollider.motorTorque = value; }
	}

	public float brakeTorque {
		set { wheelCollider.brakeTorque = value; }
	}

	public float steerAngle {
		set { wheelCollider.steerAngle = value; }
	}
	
	public bool onGround {
	 get { return wheelCollider.isGrounded; } 
	}
	
	float spin;
		
	void Awake () {
		wheelNode = new GameObject(name +" collider").transform;
		
		wheelNode.position = transform.position;
		wheelNode.rotation = transform.rotation;
		wheelNode.parent = transform.parent;
		transform.parent = wheelNode;
		
		wheelCollider = wheelNode.gameObject.AddComponent<WheelCollider>();
		// The radius is half of the renderer's world-space height.
		wheelCollider.radius = renderer.bounds.extents.y;
		wheelCollider.suspensionDistance = wheelCollider.radius * 1f;
		wheelNode.Translate(Vector3.up * wheelCollider.radius * 0.5f);

		JointSpring suspensionSpring = new JointSpring();
		suspensionSpring.damper = 0.01f;
		suspensionSpring.spring = 8;
		wheelCollider.suspensionSpring = suspensionSpring;
		
		WheelFrictionCurve forwardFriction = new WheelFrictionCurve();
		forwardFriction.extremumSlip = 0.5f;
		forwardFriction.extremumValue = 20000;
		forwardFriction.asymptoteSlip = 1;
		forwardFriction.asymptoteValue = 10000;
		forwardFriction.stiffness = 1;
		wheelCollider.forwardFriction = forwardFriction;
		// WheelFrictionCurve is a struct, so the forward curve already assigned is unaffected;
		// sideways grip reuses the same curve with stiffness lowered to 0.05.
		forwardFriction.stiffness = 0.05f;
		wheelCollider.sidewaysFriction = forwardFriction;
	}
	
	// Update is called once per frame
	void Update () {
		WheelHit hit;
		bool grounded = wheelCollider.GetGroundHit(out hit);
		// When not grounded, the wheel hangs at full suspension travel below the node.
		float h = - wheelCollider.suspensionDistance;
		if(grounded) {
			h = wheelNode.InverseTransformPoint(hit.point).y + wheelCollider.radius;
		}
		
		transform.localPosition = Vector3.up*h;
		transform.localRotation = Quaternion.Euler(spin, wheelCollider.steerAngle, 0);
		// 0.0166 is about 1/60, which turns revolutions per minute into revolutions per second;
		// times 360 this gives degrees.
		spin += wheelCollider.rpm * 0.0166f * Time.deltaTime * 360;
	}
}
