// Tests the race: Track, RacerProgress, Car, AICarInput, UserCarInput, SelectCar, driving on the plain physics.
using System.Linq;
using UnityEngine;
using Xunit;

static class Rig
{
	public static void Near(Vector3 want, Vector3 got, float tol = 0.01f) { Assert.True((want - got).magnitude < tol, "want " + want + " got " + got); }

	// A ground box on the Ground layer, top at y; route markers; the track 12 m wide.
	public static Track Track(float y, params Vector3[] markers)
	{
		// The box is 1 m deep and centred 0.5 m below y, so its top face lies at y.
		var g = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
		var b = g.AddComponent<BoxCollider>();
		b.center = new Vector3(0, y - 0.5f, 0);
		b.size = new Vector3(2000, 1, 2000);
		// Markers are numbered from 01 with two digits, in the order given.
		for (int i = 0; i < markers.Length; i++) new GameObject("Track Marker " + (i + 1).ToString("00")).transform.position = markers[i];
		var t = new GameObject("Track").AddComponent<Track>();
		t.trackWidth = 12;
		return t;
	}

	/// <summary>
	/// The four corners run (w,-l), (w,l), (-w,l), (-w,-l), which sets the route's order.
	/// </summary>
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
		// Torque rises from 0.6 to full by half the revs, stays full to 0.9, and drops to 0.2 at
		// the top.
		car.engineTorqueCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(0.5f, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.2f));
		car.isPlayer = car.isHumanPlayer = player;
		car.id = player ? 1 : 0;
		c.AddComponent<RacerProgress>();
		c.AddComponent<AICarInput>();
		// Every bike has AI input. User input is on only for the player.
		c.AddComponent<UserCarInput>().enabled = player;
		foreach (string w in new[] { "FL", "FR", "RL", "RR" })
		{
			var wg = new GameObject("Wheel " + w);
			wg.transform.parent = c.transform;
			// The second letter of the name picks the side, at ±0.55 m. The first picks front or
			// rear, at ±0.7 m.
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
	// A bike (player or not) on the 60 x 100 m box track, settled on its grid place.
	static Car OnTrack(bool player = false)
	{
		Car car = null;
		Engine.Build(() => { Rig.Track(0, Rig.Box(30, 50)); car = Rig.Bike(player); });
		// One second of running lets the bike settle on its grid place before the test uses it.
		Engine.Run(1);
		return car;
	}

	[Fact]
	public void TrackRouteFromMarkers()
	{
		TestScene.Fresh();
		// The fifth marker is 0.05 m from the fourth and the sixth repeats the first; both drop
		// out. That leaves a 40 m square route 160 m long.
		Vector3[] m = { new Vector3(10, 0, 10), new Vector3(50, 0, 10), new Vector3(50, 0, 50), new Vector3(10, 0, 50), new Vector3(10.05f, 0, 50), new Vector3(10, 0, 10) };
		Track t = null;
		Engine.Build(() => t = Rig.Track(1, m));
		Assert.Equal(4, Track.routePoints.Length);
		Assert.Equal(160, Track.routeLength, 3);
		// The extent is half the 12 m track width.
		Assert.Equal(6, Track.routeWidthExtent);
		Assert.Null(GameObject.Find("Track Marker 01"));
		// 0.125 of 160 m is 20 m along the first side, at x 30. The y of 1 comes from the ground
		// top.
		RoutePoint p = Track.GetPoint(0.125f);
		Rig.Near(new Vector3(30, 1, 10), p.position);
		Rig.Near(Vector3.right, p.direction);
		// -0.1 wraps to 0.9, i.e. 144 m. That is 16 m down the last side from (10,50) toward
		// (10,10), so z is 26, heading along -z.
		p = Track.GetPoint(-0.1f);
		Rig.Near(new Vector3(10, 1, 26), p.position);
		Rig.Near(Vector3.back, p.direction);
		Rig.Near(new Vector3(30, 1, 10), Track.GetPosition(1.125f));
		Object.DestroyImmediate(t.gameObject);
		// With no markers the track builds its own 63-point route. The ground box from the first
		// build still sets y to 1.
		Engine.Build(() => new GameObject("Track").AddComponent<Track>());
		Assert.Equal(63, Track.routePoints.Length);
		Rig.Near(new Vector3(0, 1, 150), Track.routePoints[0]);
		Assert.InRange(Track.routeLength, 640, 668);
	}

	[Fact]
	public void ComputerRiderDrivesLaps()
	{
		TestScene.Fresh();
		Car car = OnTrack();
		var rp = car.GetComponent<RacerProgress>();
		// The grid place is just behind the line: near the end of lap 0.
		Assert.True(rp.lapProgress > 0.9f && rp.lap == 0);
		car.parked = false;
		// Allows up to 60 s for two laps, stopping early once lap 2 is reached.
		for (int s = 0; s < 60 && rp.lap < 2; s++) Engine.Run(1);
		Assert.True(rp.lap == 2 && rp.raceProgress >= 2, rp.lap + " " + rp.raceProgress);
	}

	[Fact]
	public void RacerProgressPositionsAndPutBack()
	{
		TestScene.Fresh();
		Car a = OnTrack(), b = null, c = null;
		Engine.Build(() => { b = Rig.Bike(); c = Rig.Bike(); });
		Engine.Run(2);
		RacerProgress[] r = { a.GetComponent<RacerProgress>(), b.GetComponent<RacerProgress>(), c.GetComponent<RacerProgress>() };
		r[0].raceProgress = 0.5f;
		r[1].raceProgress = 0.9f;
		r[2].raceProgress = 0.2f;
		Engine.Step();
		// Positions rank by race progress: b's 0.9 is first, a's 0.5 second and c's 0.2 third.
		Assert.Equal(new[] { 2, 1, 3 }, r.Select(x => x.position));
		a.parked = false;
		// With its input off, a coasts, and the move below leaves it stuck behind its checkpoint.
		a.GetComponent<AICarInput>().enabled = false;
		a.input = Vector2.zero;
		Vector3 bAt = b.transform.position;
		RoutePoint cp = r[0].progressCheckPoint;
		float lp = r[0].lapProgress;
		a.transform.position -= cp.direction * 10;
		b.transform.position -= cp.direction * 10;
		Vector3 aAt = a.transform.position;
		Engine.Run(5.5f);
		// After 5.5 s off route, a has not been moved yet.
		Rig.Near(aAt, a.transform.position);
		Engine.Run(1);
		// One second later a is back on the route, about 2 m past its last lap progress. b, still
		// parked, is never moved.
		Vector3 d = a.transform.position - Track.GetPosition(lp + 2 / Track.routeLength);
		Assert.True(new Vector2(d.x, d.z).magnitude < 1.5f, "put back at " + a.transform.position);
		Rig.Near(bAt - cp.direction * 10, b.transform.position);
	}

	static int Gear(Car c)
	{
		// The wheel rpm is divided by the engine sound's pitch times revs and gear scale. The
		// nearest of five per-gear ratios is taken as the gear.
		float ratio = c.GetComponentInChildren<WheelCollider>().rpm / (c.GetComponent<AudioSource>().pitch * c.engineAudioRevs * c.globalGearScale);
		float[] gears = { 0.02f, 0.06f, 0.10f, 0.14f, 0.17f };
		return Enumerable.Range(0, 5).OrderBy(i => Mathf.Abs(gears[i] - ratio)).First();
	}

	[Fact]
	public void CarGearsBrakeAndSteering()
	{
		TestScene.Fresh();
		Car car = null;
		Engine.Build(() => { Rig.Track(0, Rig.Box(30, 50)); car = Rig.Bike(); car.isHumanPlayer = true; car.useSound = true; });
		Engine.Run(1);
		Assert.Equal(26.17f, car.maxSpeed, 2);
		// Progress tracking is off, so driving off the route does not put the bike back.
		car.GetComponent<RacerProgress>().enabled = false;
		car.parked = false;
		car.input = new Vector2(0, 1);
		WheelCollider[] w = car.GetComponentsInChildren<WheelCollider>();
		Engine.Run(1);
		Assert.Equal(1, Gear(car));
		Engine.Run(7);
		Assert.Equal(4, Gear(car));
		float h = car.transform.eulerAngles.y;
		car.input = new Vector2(1, 1);
		Engine.Run(1);
		// At speed the front wheels turn only 4.5–6 degrees, yet the bike still swings 30–150
		// degrees in a second. The rear wheels never steer.
		Assert.InRange(w[0].steerAngle, 4.5f, 6);
		Assert.InRange(Mathf.DeltaAngle(h, car.transform.eulerAngles.y), 30, 150);
		Assert.Equal(0, w[2].steerAngle);
		car.input = new Vector2(0, -1);
		Engine.Run(0.05f);
		// Holding back while moving forward brakes every wheel with torque 10 and no drive.
		Assert.All(w, x => Assert.True(x.brakeTorque == 10 && x.motorTorque == 0));
		for (int i = 0; i < 3000 && car.speed > 0.5f; i++) Engine.Step();
		Assert.Equal(0, Gear(car));
		Engine.Run(1);
		// Still holding back once stopped reverses: a negative motor torque and no brake.
		Assert.True(car.speed < 0 && w[0].brakeTorque == 0 && w[0].motorTorque < 0);
		car.input = new Vector2(-1, 0);
		Engine.Run(1);
		// At low speed full left input reaches the full lock of -30.
		Assert.Equal(-30, w[1].steerAngle);
	}

	// The computer rider at 3/4 of top speed, the player parked at a race progress relative to it.
	[Fact]
	public void AIRubberBandsAgainstPlayer()
	{
		TestScene.Fresh();
		Car ai = null, player = null;
		Engine.Build(() => { Rig.Track(0, Rig.Box(30, 50)); player = Rig.Bike(true); ai = Rig.Bike(); });
		Engine.Run(1);
		RacerProgress me = ai.GetComponent<RacerProgress>(), pp = player.GetComponent<RacerProgress>();
		AICarInput input = ai.GetComponent<AICarInput>();
		float[] y = new float[3];
		for (int i = 0; i < 3; i++)
		{
			ai.parked = false;
			ai.rigidbody.velocity = ai.transform.forward * ai.maxSpeed * 0.75f;
			Engine.Run(0.05f);
			// The player is placed 0.2 of progress behind, level with, then 0.2 ahead of the
			// rider. The rider brakes, takes part throttle, then goes above 0.6 throttle.
			pp.raceProgress = me.raceProgress + (i - 1) * 0.2f;
			Engine.Step();
			y[i] = input.input.y;
		}
		Assert.True(y[0] < -0.4f && y[1] > 0 && y[1] < 0.5f && y[2] > 0.6f, string.Join(" ", y));
	}

	// The player 4 m right of its line: steering further out is pulled back, steering in is not.
	[Fact]
	public void UserSteeringAssist()
	{
		TestScene.Fresh();
		Car car = OnTrack(true);
		RoutePoint p = car.GetComponent<RacerProgress>().progressCheckPoint;
		// (dz,0,-dx) is the route direction turned right, so the bike sits 4 m right, 0.5 m up and
		// 3 m back, facing along the route.
		car.transform.position = p.position + new Vector3(p.direction.z, 0.5f, -p.direction.x) * 4 - p.direction * 3;
		car.transform.rotation = Quaternion.LookRotation(p.direction);
		float[] x = new float[2];
		for (int i = 0; i < 2; i++)
		{
			Input.SetKey(i == 0 ? "right" : "left", true);
			Engine.Run(0.1f);
			x[i] = car.input.x;
			Input.SetKey(i == 0 ? "right" : "left", false);
		}
		// Steering further right is cut to 0.6–0.9; steering back left stays at the full -1.
		Assert.InRange(x[0], 0.6f, 0.9f);
		Assert.Equal(-1, x[1]);
	}

	// The on-screen accelerate and brake, sent each frame while held, drive the car and ease off once let go; a key takes over.
	[Fact]
	public void UserOnScreenThrottle()
	{
		TestScene.Fresh();
		Car car = OnTrack(true);
		var user = car.GetComponent<UserCarInput>();
		for (int i = 0; i < 30; i++) { user.InputAccelerate(); Engine.Step(); }
		Assert.Equal(1, car.input.y);
		Engine.Run(0.5f);
		// Half a second without presses brings the throttle down, but not yet to zero.
		Assert.InRange(car.input.y, 0.4f, 0.9f);
		user.InputBrake();
		Engine.Step();
		Assert.Equal(-1, car.input.y);
		Input.SetKey("up", true);
		Engine.Step();
		Assert.Equal(1, car.input.y);
		Input.SetKey("up", false);
		Engine.Step();
		// Releasing the key leaves 0, so the earlier on-screen input no longer counts.
		Assert.Equal(0, car.input.y);
	}

	// Two pickups and a trigger of another tag, the nitros and the boost camera; a third pickup once the player's input is off, as after the race.
	[Fact]
	public void UserItemsAndNitro()
	{
		TestScene.Fresh();
		Car car = null;
		Engine.Build(() =>
		{
			Rig.Track(0, Rig.Box(30, 50));
			car = Rig.Bike(true);
			Cam.Node("TailCamNode", car.transform, Vector3.up);
			Cam.Node("BoostCamNode", car.transform, Vector3.up);
			Cam.Make("TailCamNode");
		});
		Engine.Run(1);
		// The trigger sits on a child carrying the tag, 1 m above the bike, where the bike runs
		// into it.
		GameObject Pickup(string tag)
		{
			var g = new GameObject("Pickup");
			g.transform.position = car.transform.position + Vector3.up;
			var can = new GameObject("Can") { tag = tag };
			can.transform.parent = g.transform;
			can.transform.localPosition = Vector3.zero;
			can.AddComponent<SphereCollider>().isTrigger = true;
			return g;
		}
		GameObject[] items = { Pickup("Item"), Pickup("Item"), Pickup("Untagged") };
		Engine.Run(0.1f);
		// Only Item-tagged pickups are taken, each adding one nitro.
		Assert.True(items[0] == null && items[1] == null && items[2] != null);
		Assert.Equal(2, car.nitros);
		var user = car.GetComponent<UserCarInput>();
		user.InputNitro();
		user.InputNitro();
		// A second nitro pressed while one is running does not use another.
		Assert.Equal(1, car.nitros);
		Engine.Run(1.5f);
		// The boost camera is active 1.5 s in, and the tail camera is back 5.1 s in.
		Assert.Equal("temp cam shakeNode: BoostCamNode", Cam.Parent());
		Engine.Run(3.6f);
		Assert.Equal("temp cam shakeNode: TailCamNode", Cam.Parent());
		user.InputNitro();
		Assert.Equal(0, car.nitros);
		user.enabled = false;
		items[0] = Pickup("Item");
		Engine.Run(0.1f);
		// With user input disabled, a pickup is neither taken nor counted.
		Assert.True(items[0] != null && car.nitros == 0);
	}

	// Skins wrap both ways, one skin a press.
	[Fact]
	public void SelectCarSkinsWrap()
	{
		TestScene.Fresh();
		// The chosen skin is static, so it is reset to 0 here.
		SelectCar.skinNum = 0;
		GameControl gc = null;
		Renderer body = null;
		Engine.Build(() =>
		{
			gc = new GameObject("GameControl").AddComponent<GameControl>();
			// GameControl is disabled; only its fields are read, through the instance set after
			// the build.
			gc.enabled = false;
			gc.skins = Enumerable.Range(0, 8).Select(i => new Texture2D(4, 4) { name = "Skin " + i }).ToArray();
			gc.selectCarPrefab = new GameObject("Select Place").transform;
			Cam.Make("TailCamNode");
			var s = new GameObject("Select Bike").AddComponent<SelectCar>();
			var b = new GameObject("Body");
			b.transform.parent = s.transform;
			body = b.AddComponent<MeshRenderer>();
			body.sharedMaterial = new Material { name = "Quad Bike Body" };
			Cam.Node("Select Cam Node", s.transform, Vector3.up, false);
		});
		GameControl.instance = gc;
		Engine.Step();
		Assert.Same(gc.skins[0], body.material.mainTexture);
		string seen = "";
		foreach (string key in new[] { "left", "right", "right" })
		{
			Input.SetKey(key, true);
			Engine.Run(0.2f);
			seen += body.material.mainTexture.name + ",";
			Input.SetKey(key, false);
			Engine.Step();
		}
		// Left from skin 0 wraps to skin 7. Two presses of right then go to 0 and 1; each 0.2 s
		// hold moves one skin only.
		Assert.Equal("Skin 7,Skin 0,Skin 1,", seen);
	}
}
