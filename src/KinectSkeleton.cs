/*
 * Builds a rig of joint transforms, poses it from tracked joint positions and derives gesture
 * readings from it. Awake creates one transform per joint with a child rotate node and nests the
 * joints along jointConnections. Depending on skeletonDisplayType it adds spheres, cylinder limbs
 * or a found biped, and it sets readyForPose only at its end. SetPose, fed by Kinect.Update,
 * writes the scaled positions, lifts them so the lowest joint sits at local y 0, aims rotate nodes
 * and limbs, rebuilds the bodyCentre frame and records joint velocities, then sets ready. Update
 * turns the fastest velocity into standing-still state; the query methods read joints in the
 * bodyCentre frame and return neutral values until ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class KinectSkeleton : MonoBehaviour {

	public Material skeletonMaterial;

	public enum SkeletonDisplayType
	{
		Invisible,
		BasicNonSolid,
		BasicSolid,
		SkinnedBiped,
		Custom
	}

	public enum SkeletonSide
	{
		Left,
		Right,
		Both,
		None,
	}

	/// <summary>
	/// Set by Kinect before instantiation; Awake copies it to this object and, at its end, to every
	/// descendant.
	/// </summary>
	public static LayerMask layer;

	public Transform[] joints = new Transform[(int)Cloned.Kinect.Nui.JointID.Count];
	public Vector3[] jointPositions = new Vector3[(int)Cloned.Kinect.Nui.JointID.Count];
	public Transform[] jointRotateNodes = new Transform[(int)Cloned.Kinect.Nui.JointID.Count];
	/// <summary>
	/// Each pair is parent then child. Every listed joint except HipCenter occurs exactly once as a
	/// child, so rotate nodes, jointLengths and limbs can be indexed by the child joint, and
	/// HipCenter stays directly under this object.
	/// </summary>
	public static Cloned.Kinect.Nui.JointID[][] jointConnections = new Cloned.Kinect.Nui.JointID[][]
	{
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.HipCenter, Cloned.Kinect.Nui.JointID.HipLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.HipLeft, Cloned.Kinect.Nui.JointID.KneeLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.KneeLeft, Cloned.Kinect.Nui.JointID.AnkleLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.AnkleLeft, Cloned.Kinect.Nui.JointID.FootLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.HipCenter, Cloned.Kinect.Nui.JointID.HipRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.HipRight, Cloned.Kinect.Nui.JointID.KneeRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.KneeRight, Cloned.Kinect.Nui.JointID.AnkleRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.AnkleRight, Cloned.Kinect.Nui.JointID.FootRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.HipCenter, Cloned.Kinect.Nui.JointID.Spine },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.Spine, Cloned.Kinect.Nui.JointID.ShoulderCenters },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ShoulderCenters, Cloned.Kinect.Nui.JointID.Head },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ShoulderCenters, Cloned.Kinect.Nui.JointID.ShoulderLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ShoulderLeft, Cloned.Kinect.Nui.JointID.ElbowLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ElbowLeft, Cloned.Kinect.Nui.JointID.WristLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.WristLeft, Cloned.Kinect.Nui.JointID.HandLeft },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ShoulderCenters, Cloned.Kinect.Nui.JointID.ShoulderRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ShoulderRight, Cloned.Kinect.Nui.JointID.ElbowRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.ElbowRight, Cloned.Kinect.Nui.JointID.WristRight },
		new Cloned.Kinect.Nui.JointID[]{ Cloned.Kinect.Nui.JointID.WristRight, Cloned.Kinect.Nui.JointID.HandRight }
	};

	List<KinectLimbSegment> limbSegments = new List<KinectLimbSegment>();
	Transform rootNode;
	Transform bodyCentre;
	[HideInInspector]
	public float height;
	[HideInInspector]
	public bool standingStill;
	[HideInInspector]
	public float stoodStillTime;
	float lastMoveTime;
	/// <summary>
	/// Distance from each joint to its parent, indexed by the child joint; filled only for
	/// SkinnedBiped and read by UpdateJointPosition when fixedJointLengths is set.
	/// </summary>
	float[] jointLengths = new float[(int)Cloned.Kinect.Nui.JointID.Count];
	Quaternion[] jointRotations = new Quaternion[(int)Cloned.Kinect.Nui.JointID.Count];
	Vector3[] jointVelocities = new Vector3[(int)Cloned.Kinect.Nui.JointID.Count];
	Transform fastestJoint;
	/// <summary>
	/// Largest joint speed found by the latest SetPose that had time elapsed; StandStill compares
	/// it against a tolerance.
	/// </summary>
	float fastestJointVelocity;

	public Vector3 scale;
	public float rigidbodyVelocityMultiplier = 1.0F;
	
	float lowestPoint;
	float highestPoint;

	public SkeletonDisplayType skeletonDisplayType;
	bool fixedJointLengths;

	public bool update = true;

	/// <summary>
	/// readyForPose makes SetPose wait until Awake has built the hierarchy; ready makes the queries
	/// wait until a first pose has been applied.
	/// </summary>
	bool readyForPose = false;
	float lastPoseSetTime;
	bool ready = false;

	public float standStillTolerance = 0.3F;
	
	void Awake()
	{
		// Create skeletal hierarchy
		gameObject.layer = layer;

		bodyCentre = new GameObject("Body Centre").transform;
		bodyCentre.parent = transform;

		// Rotate nodes sit under their own joint, while child joints are nested under the joint
		// itself, so turning a rotate node never moves other joints.
		for (int i = 0; i < (int)Cloned.Kinect.Nui.JointID.Count; i++)
		{
			Transform t = new GameObject(((Cloned.Kinect.Nui.JointID)i).ToString()).transform;
			joints[i] = t;
			t.parent = transform;

			Transform rotateNode = new GameObject(((Cloned.Kinect.Nui.JointID)i).ToString() + " rotate node").transform;
			jointRotateNodes[i] = rotateNode;
			rotateNode.parent = joints[i];
		}
		foreach (Cloned.Kinect.Nui.JointID[] jidPair in jointConnections)
		{
			Transform joint0 = joints[(int)jidPair[0]];
			Transform joint1 = joints[(int)jidPair[1]];
			// Unity keeps world position when reparenting, and every joint is still at the origin
			// here, so the nesting shows no change until a pose arrives.
			joint1.parent = joint0;
		}

		List<Collider> colliders = new List<Collider>();

		switch (skeletonDisplayType)
		{
		case SkeletonDisplayType.BasicNonSolid:
		case SkeletonDisplayType.BasicSolid:
			// Add game objects for joints
			for (int i = 0; i < (int)Cloned.Kinect.Nui.JointID.Count; i++)
			{
				Transform jointRepresentation = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
				jointRepresentation.renderer.material = skeletonMaterial;
				jointRepresentation.parent = jointRotateNodes[i];
				jointRepresentation.localPosition = Vector3.zero;
				jointRepresentation.localRotation = Quaternion.identity;
				jointRepresentation.localScale = Vector3.one * 0.1F;
			}
			
			// Add game objects for limbs
			foreach (Cloned.Kinect.Nui.JointID[] jidPair in jointConnections)
			{
				GameObject limb = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
				KinectLimbSegment kls = limb.AddComponent<KinectLimbSegment>();

				kls.startJoint = joints[(int)jidPair[0]];
				kls.endJoint = joints[(int)jidPair[1]];
				// Each cylinder hangs under its end joint's rotate node, whose local Y axis
				// UpdateJointRotations aims from the start joint to the end joint, so the
				// cylinder's length axis lies along the bone.
				kls.transform.parent = jointRotateNodes[(int)jidPair[1]];
				kls.transform.localPosition = Vector3.zero;
				kls.transform.localRotation = Quaternion.identity;
				kls.transform.localScale = Vector3.one * 0.1F;
				// The Unity cylinder primitive is two units tall, so a Y scale of half the joint
				// distance spans it: joints 0.4 apart give a Y scale of 0.2 and a 0.4-unit limb.
				kls.lengthScaleFactor = 0.5F;
				kls.scaleToLength = true;
				kls.renderer.material = skeletonMaterial;

				if (skeletonDisplayType == SkeletonDisplayType.BasicSolid)
				{
					limb.AddComponent<Rigidbody>();
					kls.solid = true;
					colliders.Add(kls.collider);
				}

				limbSegments.Add(kls);
			}
			break;
		case SkeletonDisplayType.SkinnedBiped:
			for (int i = 0; i < (int)Cloned.Kinect.Nui.JointID.Count; i++)
			{
				Transform jointRepresentation = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
				jointRepresentation.renderer.material = skeletonMaterial;
				jointRepresentation.parent = jointRotateNodes[i];
				jointRepresentation.localPosition = Vector3.zero;
				jointRepresentation.localRotation = Quaternion.identity;
				jointRepresentation.localScale = Vector3.one * 0.1F;
			}

			// Map joints onto biped bones
			Dictionary<Cloned.Kinect.Nui.JointID, Transform> bipBones = GetBipBones();
			foreach (KeyValuePair<Cloned.Kinect.Nui.JointID, Transform> pair in bipBones)
			{
				// Moves each found joint onto its bone so the rig takes the biped's rest pose;
				// moving a joint also carries its nested child joints along.
				Transform j = joints[(int)pair.Key];
				j.position = pair.Value.position;
			}

			// Calculate joint lengths
			UpdateJointRotations();
			foreach (Cloned.Kinect.Nui.JointID[] jidPair in jointConnections)
			{
				Transform j0 = joints[(int)jidPair[0]];
				Transform j1 = joints[(int)jidPair[1]];

				float jLength = (j1.position - j0.position).magnitude;
				// Stored under the child joint: a shoulder 0.3 from its elbow gives
				// jointLengths[ElbowLeft] = 0.3.
				jointLengths[(int)jidPair[1]] = jLength;
				Debug.Log("jointlength: " + jidPair[0] + " " + jidPair[1] + " : " + jLength);
			}

			// reparent biped bones to the rotate nodes to pose the character
			foreach (KeyValuePair<Cloned.Kinect.Nui.JointID, Transform> pair in bipBones)
			{
				// Done after measuring, so the bones now ride along with the rotate nodes that
				// SetPose moves.
				pair.Value.parent = jointRotateNodes[(int)pair.Key];
			}

			break;
		}

		// Every pair of limb colliders ignores each other, so limbs never collide among
		// themselves; 19 limbs give 19·18/2 = 171 pairs.
		for (int i = 0; i < colliders.Count - 1; i++)
		{
			for (int j = i + 1; j < colliders.Count; j++)
			{
				Physics.IgnoreCollision(colliders[i], colliders[j]);
			}
		}

		foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
		{
			rb.useGravity = false;
			rb.drag = 1.0F;
			rb.mass = 10.0F;
			// ~None sets every constraint flag, freezing all position and rotation axes.
			rb.constraints = ~RigidbodyConstraints.None;
		}

		// Set explicit layers
		foreach (Transform t in GetComponentsInChildren<Transform>())
			t.gameObject.layer = gameObject.layer;

		readyForPose = true;
	}

	public void UpdateBodyCentre()
	{
		Vector3 spine = joints[(int)Cloned.Kinect.Nui.JointID.Spine].position;
		Vector3 shoulderCentre = joints[(int)Cloned.Kinect.Nui.JointID.ShoulderCenters].position;
		Vector3 spineToShoulder = shoulderCentre - spine;
		Vector3 shoulderLeft = joints[(int)Cloned.Kinect.Nui.JointID.ShoulderLeft].position;
		Vector3 shoulderRight = joints[(int)Cloned.Kinect.Nui.JointID.ShoulderRight].position;
		Vector3 shoulderLeftToRight = shoulderRight - shoulderLeft;
		// Normal to both the torso line and the shoulder line. With spine-to-shoulder (0,1,0) and
		// left-to-right (1,0,0) the cross product is (0,0,-1).
		Vector3 side = Vector3.Cross(spineToShoulder, shoulderLeftToRight).normalized;
		Debug.DrawRay(shoulderCentre, side);
		
		bodyCentre.position = (spine + shoulderCentre) * 0.5F;
		// LookRotation turns the frame's forward axis onto that normal with world up as the up
		// hint; the hand, lean and steering queries all measure in this frame.
		bodyCentre.rotation = Quaternion.LookRotation(side);
	}

	public void SetPose(Cloned.Kinect.Nui.SkeletonData skeletonData)
	{
		if (!readyForPose)
			return;

		// Previous positions are kept to compute velocities after the new ones are written.
		Vector3[] positionsDuringLastFrame = new Vector3[jointPositions.Length];
		for (int i = 0; i < joints.Length; i++)
		{
			positionsDuringLastFrame[i] = jointPositions[i];
		}

		// Only joints present in the data are overwritten; the rest keep their last values. W is
		// scaled by 1 and dropped when stored as a Vector3.
		foreach (Cloned.Kinect.Nui.Joint kinectJoint in skeletonData.Joints)
		{
			jointPositions[(int)kinectJoint.ID] = Vector4.Scale(kinectJoint.Position, new Vector4(scale.x, scale.y, scale.z, 1));
		}

		lowestPoint = float.PositiveInfinity;
		highestPoint = float.NegativeInfinity;
		// Scans every joint, including ones not in this frame, which are still zero before their
		// first update.
		for (int i = 0; i < jointPositions.Length; i++)
		{
			lowestPoint = Mathf.Min(lowestPoint, jointPositions[i].y);
			highestPoint = Mathf.Max(highestPoint, jointPositions[i].y);
		}
		// For example, highest 0.8 and lowest -0.9 give a height of 1.7.
		height = highestPoint - lowestPoint;

		for (int i = 0; i < jointPositions.Length; i++)
		{
			UpdateJointPosition((Cloned.Kinect.Nui.JointID)i, jointPositions[i]);
		}

		// Positions are placed first because rotations, limbs and the body centre all read the
		// joint transforms.
		if (skeletonDisplayType != SkeletonDisplayType.SkinnedBiped)
			UpdateJointRotations();
		UpdateLimbSegments();

		UpdateBodyCentre();

		// Calculate speeds of tracked joints
		float timeSinceLastPoseSet = Time.time - lastPoseSetTime;
		// Time.time is constant within a frame, so a second SetPose in the same frame skips this
		// step and keeps the previous velocities instead of dividing by zero.
		if (timeSinceLastPoseSet > 0)
		{
			fastestJointVelocity = 0;
			fastestJoint = null;
			for (int i = 0; i < joints.Length; i++)
			{
				// Measured on the scaled input positions before the vertical shift. On the first
				// call the previous positions are all zero and the time runs from the game's
				// start.
				Vector3 velocity = (jointPositions[i] - positionsDuringLastFrame[i]) / timeSinceLastPoseSet;
				if (velocity.magnitude > fastestJointVelocity)
				{
					fastestJoint = joints[i];
					fastestJointVelocity = velocity.magnitude;
				}
				jointVelocities[i] = velocity;
			}
		}

		lastPoseSetTime = Time.time;

		ready = true;
	}

	void UpdateJointRotations()
	{
		foreach (Cloned.Kinect.Nui.JointID[] jidPair in jointConnections)
		{
			Transform j0 = joints[(int)jidPair[0]];
			Transform j1 = joints[(int)jidPair[1]];
			
			Vector3 direction = j1.position - j0.position;
			
			// Coincident joints give no direction, so the node keeps its previous rotation.
			if (direction.sqrMagnitude > 0.0F)
			{
				Transform rotateNode = jointRotateNodes[(int)jidPair[1]];
				rotateNode.rotation = Quaternion.LookRotation(direction);
				// LookRotation points local Z along the bone; the extra 90° turn about local X
				// swings local Y onto that direction, the axis the limb cylinders stretch along.
				rotateNode.Rotate(90.0F, 0, 0, Space.Self);
			}
		}
	}

	void UpdateJointPosition(Cloned.Kinect.Nui.JointID jid, Vector3 kinectPos)
	{
		int jidInt = (int)jid;
		
		// For example, with lowestPoint -0.9 a joint at y 0.3 moves to y 1.2, so the lowest joint
		// always lands at local y 0.
		Vector3 position = kinectPos - (Vector3.up * lowestPoint);
		// TransformPoint applies this object's position, rotation and scale.
		Vector3 worldPosition = transform.TransformPoint(position);

		Transform joint = joints[jidInt];
		
		// Keeps the direction from the parent joint but places the joint at the stored length; the
		// parent's position is whatever it holds at this moment in the loop.
		if (fixedJointLengths && joint.parent != transform)
		{
			Transform parentJoint = joint.parent;
			Vector3 jointDirection = worldPosition - parentJoint.transform.position;
			worldPosition = parentJoint.transform.position + jointDirection.normalized * jointLengths[jidInt];
		}
		
		joint.position = worldPosition;
	}
	
	void UpdateLimbSegments()
	{
		bool repeat = true;
		while (repeat)
		{
			// Cleared at the start of the pass and never set again, so the loop makes a single
			// pass.
			repeat = false;
			foreach (KinectLimbSegment limbSegment in limbSegments)
			{
				Transform j0 = limbSegment.startJoint;
				Transform j1 = limbSegment.endJoint;
				
				Vector3 direction = j0.position - j1.position;
				
				if (limbSegment.scaleToLength)
				{
					float specifiedLength = direction.magnitude;
					Vector3 nls = limbSegment.transform.localScale;

					// Limbs whose scaleToLength is false keep their Y scale from Awake.
					nls.y = specifiedLength * limbSegment.lengthScaleFactor;
					
					limbSegment.transform.localScale = nls;
				}
				
				Vector3 lastLimbSegmentPosition = limbSegment.transform.position;
				Vector3 newPosition = j0.position;
				
				if (limbSegment.positionBetweenJoints)
				{
					// Otherwise the segment sits at the start joint.
					newPosition = (j0.position + j1.position) * 0.5F;
				}
				
				if (limbSegment.solid)
				{
					limbSegment.rigidbody.constraints = ~RigidbodyConstraints.None;
					limbSegment.rigidbody.MovePosition(newPosition);
					// The velocity follows the per-step displacement scaled down: 0.02 units moved
					// with a fixedDeltaTime of 0.02 and a multiplier of 1 gives 1 × 0.1 = 0.1
					// units per second.
					limbSegment.rigidbody.velocity = ((newPosition - lastLimbSegmentPosition) / Time.fixedDeltaTime) * 0.1F * rigidbodyVelocityMultiplier;
				}
				else
				{
					limbSegment.transform.position = newPosition;
				}
			}
		}
	}

	void Reset()
	{
		StopAllCoroutines();
		// Destroying a joint also removes its descendants: nested joints, rotate nodes, spheres
		// and limbs parented there. The null checks skip slots that are empty or already
		// destroyed.
		foreach (Transform t in joints)
		{
			if (t != null)
				Destroy(t.gameObject);
		}

		foreach (KinectLimbSegment ls in limbSegments)
		{
			if (ls != null)
				Destroy(ls.gameObject);
		}
	}

	/// <summary>
	/// Finds bones among this object's descendants by name suffix. Joints without a matching bone
	/// are absent from the result, so Awake moves and reparents only the joints that were found.
	/// </summary>
	Dictionary<Cloned.Kinect.Nui.JointID, Transform> GetBipBones()
	{
		Dictionary<Cloned.Kinect.Nui.JointID, string> jidNameMaps = new Dictionary<Cloned.Kinect.Nui.JointID,string>();
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.HipCenter, "Pelvis");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.Spine, "Spine");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.ShoulderCenters, "Neck");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.Head, "Head");
		
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.ShoulderLeft, "L UpperArm");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.ElbowLeft, "L Forearm");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.WristLeft, "L Hand");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.HandLeft, "L Finger0");

		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.ShoulderRight, "R UpperArm");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.ElbowRight, "R Forearm");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.WristRight, "R Hand");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.HandRight, "R Finger0");

		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.HipLeft, "L Thigh");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.KneeLeft, "L Calf");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.AnkleLeft, "L Foot");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.FootLeft, "L Toe0");

		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.HipRight, "R Thigh");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.KneeRight, "R Calf");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.AnkleRight, "R Foot");
		jidNameMaps.Add(Cloned.Kinect.Nui.JointID.FootRight, "R Toe0");

		Transform[] transforms = GetComponentsInChildren<Transform>();
		Dictionary<Cloned.Kinect.Nui.JointID, Transform> jointParentMap = new Dictionary<Cloned.Kinect.Nui.JointID, Transform>();

		foreach (KeyValuePair<Cloned.Kinect.Nui.JointID, string> pair in jidNameMaps)
		{
			foreach (Transform t in transforms)
			{
				// EndsWith matches names that end in the bone name; when several match, the last
				// one in hierarchy order wins. The joint of the same name is not a bone.
				if (t.name.EndsWith(pair.Value))
				{
					Transform joint = joints[(int)pair.Key];
					if (t != joint)
						jointParentMap[pair.Key] = t;
				}
			}
		}

		return jointParentMap;
	}

	void Update()
	{
		bool preStandingStill = standingStill;
		// Reads the fastest velocity, which changes only when SetPose runs, so the state holds
		// between poses.
		standingStill = StandStill();
		if (!standingStill)
			lastMoveTime = Time.time;
		if (preStandingStill && standingStill)
			stoodStillTime = Time.time - lastMoveTime;
		else
			stoodStillTime = 0;
	}

	public Vector3 BodyLeanAngle()
	{
		Vector3 head = joints[(int)Cloned.Kinect.Nui.JointID.Head].position;
		Vector3 hipCentre = joints[(int)Cloned.Kinect.Nui.JointID.HipCenter].position;

		// Both points are taken into the bodyCentre frame, so the angles ignore where the body
		// stands and which way it faces.
		Vector3 lhd = bodyCentre.InverseTransformPoint(head);
		Vector3 lhc = bodyCentre.InverseTransformPoint(hipCentre);

		// Angle of the hip-to-head line from that frame's Y axis: equal x and y offsets give 45;
		// head straight above the hip gives 0 for both angles.
		float leaning = Mathf.Atan2((lhd - lhc).x, (lhd - lhc).y) * Mathf.Rad2Deg;
		float sidestep = Mathf.Atan2((lhd - lhc).z, (lhd - lhc).y) * Mathf.Rad2Deg;

		return new Vector3(sidestep, 0, leaning);
	}

	public Vector3 AverageHandCoords()
	{
		// Averages the normalised results; this differs from SkeletonSide.Both, which averages
		// positions before normalising and clamping.
		Vector3 hlc = SimpleHandCoords(SkeletonSide.Left);
		Vector3 hrc = SimpleHandCoords(SkeletonSide.Right);

		Vector3 ahc = (hlc + hrc) * 0.5F;

		return ahc;
	}

	public float GetArmsExtended()
	{
		if (!ready)
			return 0;

		return AverageHandCoords().z;
	}

	public bool StandStill()
	{
		return StandStill(standStillTolerance);
	}

	public bool StandStill(float velocityTolerance)
	{
		// The tolerance grows with the input scale: 0.3 × |(1,1,1)| ≈ 0.3 × 1.732 ≈ 0.52.
		if (fastestJointVelocity < velocityTolerance * scale.magnitude)
			return true;

		return false;
	}

	public SkeletonSide InSelectingPose()
	{
		if (!ready)
			return SkeletonSide.None;

		Vector3 handLeft = joints[(int)Cloned.Kinect.Nui.JointID.HandLeft].position;
		Vector3 handRight = joints[(int)Cloned.Kinect.Nui.JointID.HandRight].position;

		float leftFootVelocity = jointVelocities[(int)Cloned.Kinect.Nui.JointID.FootLeft].magnitude;
		float rightFootVelocity = jointVelocities[(int)Cloned.Kinect.Nui.JointID.FootRight].magnitude;
		float leftHandVelocity = jointVelocities[(int)Cloned.Kinect.Nui.JointID.HandLeft].magnitude;
		float rightHandVelocity = jointVelocities[(int)Cloned.Kinect.Nui.JointID.HandRight].magnitude;

		// Fixed speed thresholds, unlike StandStill's, which scales with the input scale.
		bool leftFootStill = leftFootVelocity < 0.4F;
		bool rightFootStill = rightFootVelocity < 0.4F;
		bool leftHandStill = leftHandVelocity < 0.4F;
		bool rightHandStill = rightHandVelocity < 0.4F;

		SkeletonSide side = SkeletonSide.None;

		if (leftFootStill && rightFootStill)
		{
			if (leftHandStill || rightHandStill)
			{
				Vector3 hrc = SimpleHandCoords(SkeletonSide.Right);
				Vector3 hlc = SimpleHandCoords(SkeletonSide.Left);

				// Right means left hand still and low, while the right hand is raised and forward
				// of its shoulder in the normalised coordinates.
				if (leftHandStill && hrc.y > -0.6F && hlc.y < -0.5F && hrc.z > 0)
				{
					side = SkeletonSide.Right;
				}
				// Checked after the Right case, so when both conditions hold the result is Left.
				if (rightHandStill && hlc.y > -0.6F && hrc.y < -0.5F && hlc.z > 0)
				{
					side = SkeletonSide.Left;
				}
			}
		}

		return side;
	}

	public Vector3 SimpleHandCoords(SkeletonSide side)
	{
		if (!ready)
			return new Vector2();

		// Offsets are normalised to a fifth of the skeleton's height: a height of 1.8 gives 0.36.
		float normFactor = height * 0.2F;
		// Left and None both use the left hand and shoulder.
		Vector3 handLocation = joints[(int)Cloned.Kinect.Nui.JointID.HandLeft].position;
		Vector3 shoulderLocation = joints[(int)Cloned.Kinect.Nui.JointID.ShoulderLeft].position;

		if (side == SkeletonSide.Right)
		{
			handLocation = joints[(int)Cloned.Kinect.Nui.JointID.HandRight].position;
			shoulderLocation = joints[(int)Cloned.Kinect.Nui.JointID.ShoulderRight].position;
		}

		if (side == SkeletonSide.Both)
		{
			handLocation += joints[(int)Cloned.Kinect.Nui.JointID.HandRight].position;
			shoulderLocation += joints[(int)Cloned.Kinect.Nui.JointID.ShoulderRight].position;

			handLocation *= 0.5F;
			shoulderLocation *= 0.5F;
		}

		Vector3 lhl = bodyCentre.InverseTransformPoint(handLocation);
		Vector3 lsl = bodyCentre.InverseTransformPoint(shoulderLocation);

		// The hand is measured from its shoulder in the bodyCentre frame.
		lhl -= lsl;

		// Maps -normFactor..normFactor onto -1..1 and clamps; with normFactor 0.36, an offset of
		// 0.18 gives InverseLerp 0.75 and then 0.5.
		float x = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-normFactor, normFactor, lhl.x));
		float y = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-normFactor, normFactor, lhl.y));
		// Z is shifted by 0.6 × normFactor before mapping: with normFactor 0.36, z 0.36 becomes
		// 0.144, then 0.7, then 0.4.
		float z = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-normFactor, normFactor, lhl.z - (normFactor * 0.6F)));

		return new Vector3(x, y, z);
	}

	public Vector2 SimpleHandCoordsToScreenPos(Vector3 simpleHandCoords)
	{
		// Both axes are flipped and clamped to 0..1; Y spans -0.5..1, so coordinates (0.5, -0.25)
		// give (0.25, 0.5).
		float screenX = Mathf.InverseLerp(-1, 1, -simpleHandCoords.x);
		float screenY = Mathf.InverseLerp(-0.5F, 1, -simpleHandCoords.y);

		Vector2 screenPosNorm = new Vector2(screenX, screenY);

		return screenPosNorm;
	}

	public float GetSteeringAngle()
	{
		if (!ready)
			return 0;

		Vector3 handLeft = joints[(int)Cloned.Kinect.Nui.JointID.HandLeft].position;
		Vector3 handRight = joints[(int)Cloned.Kinect.Nui.JointID.HandRight].position;

		Vector3 lhl = bodyCentre.InverseTransformPoint(handLeft);
		Vector3 lhr = bodyCentre.InverseTransformPoint(handRight);

		// Angle of the right-to-left hand line in the bodyCentre X-Y plane: hands level with the
		// left at larger x give 0, and a left hand raised by as much as the x gap gives 45.
		float steering = Mathf.Atan2(lhl.y - lhr.y, lhl.x - lhr.x) * Mathf.Rad2Deg;

		return steering;
	}
}
