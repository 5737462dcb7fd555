// In-process tests of the skeleton input: Kinect's frame parser and feed, KinectTcpClient over a local socket, KinectSkeleton's gestures.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cloned.Kinect.Nui;
using UnityEngine;
using Xunit;

public class KinectTests
{
	// A standing figure 2.5 m from the sensor, facing it; each hand 0.4 m (reach) in front of its shoulder and up by leftUp/rightUp;
	// the head headX to the side.
	static string Frame(float leftUp, float rightUp, float reach = 0.4f, float headX = 0)
	{
		// Points 0–3 run from hip to head. Points 4–7 and 8–11 are the two arms, shoulder to hand,
		// and points 12–15 and 16–19 are the legs, hip to foot.
		var p = new Vector3[21];
		p[0] = new Vector3(0, 0.9f, 2.5f);
		p[1] = new Vector3(0, 1.05f, 2.5f);
		p[2] = new Vector3(0, 1.4f, 2.5f);
		p[3] = new Vector3(headX, 1.6f, 2.5f);
		for (int s = 0; s < 2; s++)
		{
			float x = s == 0 ? -0.1f : 0.1f;
			int sh = 4 + 4 * s, hip = 12 + 4 * s;
			p[sh] = new Vector3(x * 1.8f, 1.38f, 2.5f);
			Vector3 hand = p[sh] + new Vector3(0, s == 0 ? leftUp : rightUp, -reach);
			// The three arm points after each shoulder lie at 1/3, 2/3 and all of the way to the
			// hand.
			for (int k = 1; k <= 3; k++) p[sh + k] = Vector3.Lerp(p[sh], hand, k / 3f);
			p[hip] = new Vector3(x, 0.9f, 2.5f);
			p[hip + 1] = new Vector3(x, 0.5f, 2.5f);
			p[hip + 2] = new Vector3(x, 0.08f, 2.5f);
			p[hip + 3] = new Vector3(x, 0.03f, 2.4f);
		}
		var b = new StringBuilder("{\"TrackingState\":2,\"TrackingID\":7,\"EnrollmentIndex\":0,\"UserIndex\":1,\"Position\":{\"X\":0,\"Y\":0.9,\"Z\":2.5,\"W\":1},\"Joints\":[");
		// Invariant culture keeps a decimal point in the numbers whatever the machine's locale.
		for (int j = 0; j < 21; j++)
			b.AppendFormat(CultureInfo.InvariantCulture, "{0}{{\"ID\":{1},\"Position\":{{\"X\":{2},\"Y\":{3},\"Z\":{4},\"W\":1}},\"TrackingState\":2}}",
				j > 0 ? "," : "", j, p[j].x, p[j].y, p[j].z);
		return b.Append("]}").ToString();
	}

	static KinectSkeleton Skeleton()
	{
		KinectSkeleton s = null;
		Engine.Build(() =>
		{
			s = new GameObject("Skeleton").AddComponent<KinectSkeleton>();
			// A unit scale keeps joint positions in the frame's metres, so heights can be checked
			// directly.
			s.scale = Vector3.one;
		});
		return s;
	}

	[Fact]
	public void Kinect_ParsesAFrameAndRefusesMalformedOnes()
	{
		// Surrounding whitespace around the JSON is accepted.
		SkeletonData d = Kinect.ParseJsonSkeletonData(" " + Frame(-0.3f, 0.3f) + "\n");
		Assert.Equal(SkeletonTrackingState.Tracked, d.TrackingState);
		Assert.Equal(new[] { 7, 0, 1 }, new[] { d.TrackingID, d.EnrollmentIndex, d.UserIndex });
		Assert.Equal(new Vector4(0, 0.9f, 2.5f, 1), d.Position);
		Assert.Equal(20, d.Joints.Count());
		Assert.Equal(new Vector4(0, 1.6f, 2.5f, 1), d.Joints[JointID.Head].Position);
		Assert.Equal(JointTrackingState.Tracked, d.Joints[JointID.FootRight].TrackingState);
		// A truncated frame, or one missing its joints, parses to null rather than throwing.
		Assert.Null(Kinect.ParseJsonSkeletonData("{\"TrackingState\":2,"));
		Assert.Null(Kinect.ParseJsonSkeletonData("{\"TrackingState\":2,\"Position\":{\"X\":0}}"));
	}

	/// <summary>
	/// The same pose is given on two frames and one more step follows. That is what makes
	/// standingStill true in the test below.
	/// </summary>
	static void Hold(KinectSkeleton s, string frame)
	{
		for (int i = 0; i < 2; i++)
		{
			s.SetPose(Kinect.ParseJsonSkeletonData(frame));
			Engine.Step();
		}
		Engine.Step();
	}

	[Fact]
	public void KinectSkeleton_GesturesAfterAStillPose()
	{
		TestScene.Fresh();
		KinectSkeleton s = Skeleton();
		Engine.Step();
		Assert.Equal(KinectSkeleton.SkeletonSide.None, s.InSelectingPose());
		Assert.Equal(0, s.GetSteeringAngle());
		Hold(s, Frame(-0.3f, 0.3f));
		Assert.True(s.standingStill);
		// With the left hand 0.3 m low and the right 0.3 m high, the right side selects and the
		// steering is about -59. The mirrored pose gives Left and +59.
		Assert.Equal(KinectSkeleton.SkeletonSide.Right, s.InSelectingPose());
		Assert.Equal(-59f, s.GetSteeringAngle(), 0);
		// Moving one hand 0.15 m between frames ends standing still, which also clears the
		// selecting pose.
		s.SetPose(Kinect.ParseJsonSkeletonData(Frame(-0.45f, 0.3f)));
		Engine.Step();
		Assert.False(s.standingStill);
		Assert.Equal(KinectSkeleton.SkeletonSide.None, s.InSelectingPose());
		Hold(s, Frame(0.3f, -0.3f));
		Assert.Equal(KinectSkeleton.SkeletonSide.Left, s.InSelectingPose());
		Assert.Equal(59f, s.GetSteeringAngle(), 0);
		Hold(s, Frame(-0.3f, -0.3f));
		Assert.Equal(KinectSkeleton.SkeletonSide.None, s.InSelectingPose());
		Assert.Equal(0f, s.GetSteeringAngle(), 1);
		// 1.57 equals the frame's head height of 1.6 less its foot height of 0.03, so positions
		// are measured from the feet.
		Assert.Equal(1.57f, s.height, 3);
		Assert.Equal(1.57f, s.joints[(int)JointID.Head].position.y, 3);
		Assert.Equal(0.67f, s.GetArmsExtended(), 2);
		// With the hands 0.4 m in front the arms read about 0.67; with no reach they read about
		// -0.6.
		Hold(s, Frame(-0.3f, -0.3f, 0));
		Assert.Equal(-0.6f, s.GetArmsExtended(), 2);
		Assert.Equal(0f, s.BodyLeanAngle().z, 1);
		// Moving the head 0.19 m sideways leans the body 12–18 degrees. The other side gives the
		// same angle with the opposite sign.
		Hold(s, Frame(-0.3f, -0.3f, 0.4f, 0.19f));
		float lean = s.BodyLeanAngle().z;
		Assert.InRange(Math.Abs(lean), 12f, 18f);
		Hold(s, Frame(-0.3f, -0.3f, 0.4f, -0.19f));
		Assert.Equal(-lean, s.BodyLeanAngle().z, 1);
	}

	// A skinned model's bones, named like the joints they follow, hang from the joints' rotate nodes and move with the pose.
	[Fact]
	public void KinectSkeleton_SkinnedBipedCarriesTheModelsBones()
	{
		TestScene.Fresh();
		KinectSkeleton s = null;
		Transform spine = null, head = null;
		Engine.Build(() =>
		{
			var g = new GameObject("Skeleton");
			spine = new GameObject("Bip01 Spine").transform;
			spine.parent = g.transform;
			head = new GameObject("Bip01 Head").transform;
			head.parent = spine;
			head.localPosition = new Vector3(0, 0.6f, 0);
			s = g.AddComponent<KinectSkeleton>();
			s.skeletonDisplayType = KinectSkeleton.SkeletonDisplayType.SkinnedBiped;
			s.scale = Vector3.one;
		});
		// Each bone named after a joint is placed under that joint's rotate node. The node becomes
		// the bone's parent in place of the old one.
		Assert.Same(s.jointRotateNodes[(int)JointID.Spine], spine.parent);
		Assert.Same(s.jointRotateNodes[(int)JointID.Head], head.parent);
		Hold(s, Frame(-0.3f, -0.3f));
		// The head bone, posed through its node, ends at the pose's head height.
		Assert.Equal(1.57f, head.position.y, 3);
	}

	static (TcpListener, int) Listen()
	{
		// Port 0 makes the system pick a free port, which is read back from the listener.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		return (l, ((IPEndPoint)l.LocalEndpoint).Port);
	}

	[Fact]
	public void KinectTcpClient_SplitsTheFeedAtNul()
	{
		var (listener, port) = Listen();
		var got = new BlockingCollection<string>();
		var client = new KinectTcpClient("127.0.0.1", port, got.Add);
		using (TcpClient server = listener.AcceptTcpClient())
		{
			// Messages end at NUL. The double NUL yields an empty message, and "tail", never
			// terminated, is not delivered.
			byte[] all = Encoding.UTF8.GetBytes("{\"a\":1}\0x\u00e9y\0\0tail");
			// Two bytes at a time with pauses, so messages, and the two-byte UTF-8 é, are split
			// across reads and must be put back together.
			for (int i = 0; i < all.Length; i += 2)
			{
				server.GetStream().Write(all, i, Math.Min(2, all.Length - i));
				Thread.Sleep(10);
			}
			string m;
			foreach (string want in new[] { "{\"a\":1}", "x\u00e9y", "" })
			{
				Assert.True(got.TryTake(out m, 3000));
				Assert.Equal(want, m);
			}
			Assert.False(got.TryTake(out m, 200));
		}
		client.Stop();
		listener.Stop();
	}

	[Fact]
	public void Kinect_PosesTheSkeletonFromFeedsOffTheMainThreadOnly()
	{
		TestScene.Fresh();
		KinectSkeleton s = Skeleton();
		Kinect k = new GameObject("Kinect").AddComponent<Kinect>();
		Kinect.skeleton = s;
		// Binds the component's SkeletonFeed method by name, so it can be called both directly and
		// by the TCP client.
		var feed = (Kinect.SkeletonFeedCallback)Delegate.CreateDelegate(typeof(Kinect.SkeletonFeedCallback), k, "SkeletonFeed");
		Engine.Step();
		// A frame fed from the main thread does not pose the skeleton: the height stays 0.
		feed(Frame(-0.3f, -0.3f));
		Engine.Step();
		Assert.Equal(0, s.height);
		var (listener, port) = Listen();
		var client = new KinectTcpClient("127.0.0.1", port, feed);
		using (TcpClient server = listener.AcceptTcpClient())
			foreach (var (up, height) in new[] { (-0.3f, 1.57f), (0.5f, 1.85f) })
			{
				// With both hands 0.5 m above the shoulders at 1.38, the top point is 1.88. Less
				// the feet's 0.03, that is the 1.85 height expected.
				byte[] frame = Encoding.UTF8.GetBytes(Frame(up, up) + "\0");
				// The frame is resent every 10 ms, up to 200 times, stepping the engine each time
				// so a frame from the client's thread reaches the skeleton.
				for (int i = 0; i < 200 && Math.Abs(s.height - height) > 0.01f; i++)
				{
					server.GetStream().Write(frame, 0, frame.Length);
					Thread.Sleep(10);
					Engine.Step();
				}
				Assert.Equal(height, s.height, 3);
			}
		client.Stop();
		listener.Stop();
	}
}
