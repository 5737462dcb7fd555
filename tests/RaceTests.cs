// Tests the race: Track, RacerProgress, Car, AICarInput, UserCarInput, SelectCar, driving on the plain physics.
using System.Linq;
using UnityEngine;
using Xunit;

static class Rig
{
	// A ground box on the Ground layer, top at y; route markers; the track 12 m wide.
	public static Track Track(float y, params Vector3[] markers)
	{
		var g = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
		var b = g.AddComponent<BoxCollider>();
		b.center = new Vector3(0, y - 0.5f, 0);
		b.size = new Vector3(2000, 1, 2000);
		for (int i = 0; i < markers.Length; i++) new GameObject("Track Marker " + (i + 1).ToString("00")).transform.position = markers[i];
		var t = new GameObject("Track").AddComponent<Track>();
		t.trackWidth = 12;
		return t;
	}

	public static Vector3[] Box(float w, float l) { return new[] { new Vector3(w, 0, -l), new Vector3(w, 0, l), new Vector3(-w, 0, l), new Vector3(-w, 0, -l) }; }

	// A bike as the host builds it: body box, four wheels 0.35 m in radius, the race scripts.
	public static Car Bike(bool player = false)
	{
		var c = new GameObject("Bike");
		var rb = c.AddComponent<Rigidbody>();
		rb.mass = 100;
		rb.drag = 0.1f;
		var box = c.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.6f, 0);
		box.size = new Vector3(1.2f, 0.8f, 2f);
		Car car = c.AddComponent<Car>();
		car.engineTorqueCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(0.5f, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.2f));
		car.steerSpeed = 60;
		car.isPlayer = car.isHumanPlayer = player;
		c.AddComponent<RacerProgress>();
		c.AddComponent<AICarInput>();
		c.AddComponent<UserCarInput>().enabled = player;
		foreach (string w in new[] { "FL", "FR", "RL", "RR" })
		{
			var wg = new GameObject("Wheel " + w);
			wg.transform.parent = c.transform;
			wg.transform.localPosition = new Vector3(w[1] == 'L' ? -0.55f : 0.55f, 0, w[0] == 'F' ? 0.7f : -0.7f);
			wg.transform.localScale = Vector3.one * 0.7f;
			wg.AddComponent<MeshFilter>().mesh = Mesh.Primitive(PrimitiveType.Sphere);
			wg.AddComponent<MeshRenderer>();
		}
		return car;
	}
}

public class RaceTests
{
	static void Near(Vector3 want, Vector3 got, float tol = 0.01f) { Assert.True((want - got).magnitude < tol, "want " + want + " got " + got); }

	[Fact]
	public void TrackRouteFromMarkers()
	{
		TestScene.Fresh();
		Vector3[] m = { new Vector3(10, 0, 10), new Vector3(50, 0, 10), new Vector3(50, 0, 50), new Vector3(10, 0, 50), new Vector3(10.05f, 0, 50), new Vector3(10, 0, 10) };
		Track t = null;
		Engine.Build(() => t = Rig.Track(1, m));
		Assert.Equal(4, Track.routePoints.Length);
		Assert.Equal(160, Track.routeLength, 3);
		Assert.Equal(6, Track.routeWidthExtent);
		Assert.Null(GameObject.Find("Track Marker 01"));
		RoutePoint p = Track.GetPoint(0.125f);
		Near(new Vector3(30, 1, 10), p.position);
		Near(Vector3.right, p.direction);
		p = Track.GetPoint(-0.1f);
		Near(new Vector3(10, 1, 26), p.position);
		Near(Vector3.back, p.direction);
		Near(new Vector3(30, 1, 10), Track.GetPosition(1.125f));
		Object.DestroyImmediate(t.gameObject);
		Engine.Build(() => new GameObject("Track").AddComponent<Track>());
		Assert.Equal(63, Track.routePoints.Length);
		Near(new Vector3(0, 0, 150), Track.routePoints[0]);
		Assert.InRange(Track.routeLength, 640, 668);
	}

	[Fact]
	public void ComputerRiderDrivesLaps()
	{
		TestScene.Fresh();
		Car car = null;
		Engine.Build(() => { Rig.Track(0, Rig.Box(30, 50)); car = Rig.Bike(); });
		Engine.Step();
		car.parked = false;
		var rp = car.GetComponent<RacerProgress>();
		for (int i = 0; i < 60; i++) { Engine.Run(1); System.Console.WriteLine(i + " " + car.transform.position + " lap " + rp.lap + " " + rp.lapProgress + " v " + car.speed); }
		Assert.True(rp.lap >= 2);
	}
}
