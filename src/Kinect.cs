/*
 * Receives skeleton frames as text from a KinectTcpClient and uses them to pose a KinectSkeleton
 * instance. When netInput is set, Awake obtains an address; ReceiveIP then opens the client with
 * SkeletonFeed as its callback and instantiates the skeleton under this object. SkeletonFeed and
 * Update share currentSkeletonFeed as a one-slot mailbox. A frame is stored only while the slot is
 * empty and only from a thread other than the one that ran Awake, and Update parses it, poses the
 * skeleton and empties the slot. OnDisable stops the client.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class Kinect : MonoBehaviour {

	string currentSkeletonFeed = null;

	public delegate void SkeletonFeedCallback(string skeletonFeed);

	public KinectSkeleton skeletonPrefab;

	public bool netInput;
	KinectTcpClient tcpClient = null;

	/// <summary>
	/// Thread that ran Awake; SkeletonFeed compares against it so that only calls made from other
	/// threads store a frame.
	/// </summary>
	Thread safeThread;

	public static char messageDelimiter = (char)0;
	
	/// <summary>
	/// Static, so it holds the most recently created skeleton; each ReceiveIP call instantiates a
	/// new one and overwrites it.
	/// </summary>
	public static KinectSkeleton skeleton = null;
	public Vector3 scaleSkeleton = new Vector3(1, 1, 1);

	void Awake()
	{
		safeThread = Thread.CurrentThread;
		
		if (netInput)
		{
			// Outside the editor nothing is connected here: the client and skeleton exist only
			// once ReceiveIP is called later.
			if (Application.isEditor)
				ReceiveIP("192.168.2.146");
			else
				Application.ExternalCall("UnityGetIP");
		}
	}

	public void ReceiveIP(string ip)
	{
		SkeletonFeedCallback sfc = new SkeletonFeedCallback(SkeletonFeed);
		tcpClient = new KinectTcpClient(ip, 11000, sfc);
		InitSkeleton();
	}

	void InitSkeleton()
	{
		// Must be set before Instantiate, because the new skeleton's Awake runs inside Instantiate
		// and copies this static layer to its own objects.
		KinectSkeleton.layer = gameObject.layer;
		skeleton = Instantiate(skeletonPrefab) as KinectSkeleton;
		skeleton.transform.parent = transform;
		skeleton.transform.localPosition = Vector3.zero;
		skeleton.transform.localRotation = Quaternion.identity;
		skeleton.transform.localScale = Vector3.one;
		// Applied after Awake has built the hierarchy; SetPose multiplies every incoming joint
		// position by it.
		skeleton.scale = scaleSkeleton;
	}

	void SkeletonFeed(string skeletonFeed)
	{
		if (currentSkeletonFeed == null)
		{
			// Frames that arrive while an earlier one is still pending are dropped rather than
			// queued.
			if (Thread.CurrentThread != safeThread)
				currentSkeletonFeed = skeletonFeed;
		}
	}

	void Update()
	{
		if (currentSkeletonFeed != null)
		{
			Cloned.Kinect.Nui.SkeletonData skeletonData = ParseJsonSkeletonData(currentSkeletonFeed);

			if (skeletonData != null)
			{
				skeleton.SetPose(skeletonData);
			}

			// Cleared even when parsing returned null, so a bad frame is skipped and the slot is
			// free for the next one.
			currentSkeletonFeed = null;
		}
	}

	void OnDisable()
	{
		if (tcpClient != null)
			tcpClient.Stop();
	}

	public static Cloned.Kinect.Nui.SkeletonData ParseJsonSkeletonData(string skeletonDataString)
	{
		try
		{
			Hashtable jsonSkeletonData = (Hashtable)json.JParser.decode(skeletonDataString.Trim());
			
			Cloned.Kinect.Nui.SkeletonData skeletonData = new Cloned.Kinect.Nui.SkeletonData();

			skeletonData.TrackingState = (Cloned.Kinect.Nui.SkeletonTrackingState)System.Convert.ToInt32(jsonSkeletonData["TrackingState"]);
			skeletonData.TrackingID = System.Convert.ToInt32(jsonSkeletonData["TrackingID"]);
			skeletonData.EnrollmentIndex = System.Convert.ToInt32(jsonSkeletonData["EnrollmentIndex"]);
			skeletonData.UserIndex = System.Convert.ToInt32(jsonSkeletonData["UserIndex"]);
			Hashtable skelDataPosition = (Hashtable)jsonSkeletonData["Position"];
			// The direct float casts need the decoder to yield boxed floats; any other type throws
			// and ends in the catch below.
			skeletonData.Position = new Vector4((float)skelDataPosition["X"], (float)skelDataPosition["Y"], (float)skelDataPosition["Z"], (float)skelDataPosition["W"]);
			
			System.Collections.ArrayList joints = (System.Collections.ArrayList)jsonSkeletonData["Joints"];
			Cloned.Kinect.Nui.JointsCollection jc = new Cloned.Kinect.Nui.JointsCollection();

			foreach (Hashtable jComp in joints)
			{
				Cloned.Kinect.Nui.Joint j = new Cloned.Kinect.Nui.Joint();
				j.ID = (Cloned.Kinect.Nui.JointID)System.Convert.ToInt32(jComp["ID"]);
				// Entries whose ID equals Count are skipped, so jc is never indexed with that
				// value.
				if (j.ID != Cloned.Kinect.Nui.JointID.Count)
				{
					Hashtable jointPosition = (Hashtable)jComp["Position"];

					float posX = (float)jointPosition["X"];
					float posY = (float)jointPosition["Y"];
					float posZ = (float)jointPosition["Z"];
					float posW = (float)jointPosition["W"];

					j.Position = new Vector4(posX, posY, posZ, posW);
					j.TrackingState = (Cloned.Kinect.Nui.JointTrackingState)System.Convert.ToInt32(jComp["TrackingState"]);

					jc[j.ID] = j;
				}
			}

			skeletonData.Joints = jc;

			return skeletonData;
		}
		catch (System.Exception e)
		{
			// Malformed text or an unexpected shape (a missing Position table, wrong value types)
			// lands here; null tells Update to skip posing this frame.
			Debug.Log("Excption parsing skeleton data: ");
			Debug.Log(e.Message);
			return null;
		}
	}
}
