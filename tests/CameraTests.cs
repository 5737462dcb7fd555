// Tests the cameras: MainCamera with CameraNode, the nitro camera, DynamicTracksideCamera, CameraFogRotate, AutoExposure.
using UnityEngine;
using Xunit;

static class Cam
{
	// The main camera, its saved choices in a fresh PlayerPrefs file.
	public static MainCamera Make(string defaultNode)
	{
		// Each call points PlayerPrefs at a new empty temp file. The stub reloads its data when
		// the path changes, so a "cam" value saved by an earlier test cannot leak in.
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", System.IO.Path.GetTempFileName());
		var g = new GameObject("Main Camera") { tag = "MainCamera" };
		g.AddComponent<Camera>();
		MainCamera m = g.AddComponent<MainCamera>();
		m.defaultGameCameraName = defaultNode;
		return m;
	}

	/// <summary>
	/// With cycle false, the node is left out of the c-key cycle. In the first test, c goes Tail,
	/// Side, Tail and never reaches Intro.
	/// </summary>
	public static CameraNode Node(string name, Transform parent, Vector3 at, bool cycle = true)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = at;
		CameraNode n = g.AddComponent<CameraNode>();
		n.inlcludeInCycleCams = cycle;
		n.renderersToDisable = new Renderer[0];
		return n;
	}

	/// <summary>
	/// The camera sits under a shake node named "temp cam shakeNode: " plus the node's name, so
	/// this name tells which node is active.
	/// </summary>
	public static string Parent() { return Camera.main.transform.parent.name; }
}

public class CameraTests
{
	/// <summary>
	/// The key is held for exactly one step and then released, so a tap registers as a single
	/// press.
	/// </summary>
	static void Tap(string key) { Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); }

	[Fact]
	public void MainCameraGlidesCyclesAndSavesCam()
	{
		TestScene.Fresh();
		Engine.Build(() => { Cam.Make("Tail"); Cam.Node("Tail", null, Vector3.zero); Cam.Node("Intro", null, Vector3.up * 10, false); Cam.Node("Side", null, Vector3.right * 10); });
		// After 1.1 s the camera has settled on the default node, and that choice is already saved
		// under "cam".
		Engine.Run(1.1f);
		Assert.Equal("Tail", PlayerPrefs.GetString("cam"));
		Assert.Equal("temp cam shakeNode: Tail", Cam.Parent());
		Tap("c");
		Engine.Run(0.5f);
		// The glide from Tail (x 0) to Side (x 10) is under way at 0.5 s, so x must be between 3
		// and 7. After 1.1 s it must equal 10 to three decimals.
		Assert.InRange(Camera.main.transform.position.x, 3, 7);
		Engine.Run(0.6f);
		Assert.Equal("temp cam shakeNode: Side", Cam.Parent());
		Assert.Equal(10, Camera.main.transform.position.x, 3);
		Assert.Equal("Side", PlayerPrefs.GetString("cam"));
		Tap("c");
		Engine.Run(1.1f);
		Assert.Equal("temp cam shakeNode: Tail", Cam.Parent());
		Assert.Equal("Tail", PlayerPrefs.GetString("cam"));
		MainCamera.instance.SetNode("Intro", 0);
		Engine.Step();
		Assert.Equal("temp cam shakeNode: Intro", Cam.Parent());
		// An unknown node name falls back to the default node, Tail.
		MainCamera.instance.SetNode("Nope", 0);
		Engine.Step();
		Assert.Equal("temp cam shakeNode: Tail", Cam.Parent());

		TestScene.Fresh();
		// A saved "Side" overrides the default "Tail" when the camera starts.
		Engine.Build(() => { Cam.Make("Tail"); PlayerPrefs.SetString("cam", "Side"); Cam.Node("Tail", null, Vector3.zero); Cam.Node("Side", null, Vector3.right * 10); });
		Engine.Run(1.1f);
		Assert.Equal("temp cam shakeNode: Side", Cam.Parent());

		// c during the intro keeps the play view; c with no cycle node does nothing.
		TestScene.Fresh();
		Engine.Build(() => { Cam.Make("Tail"); Cam.Node("Tail", null, Vector3.zero); for (int i = 1; i <= 4; i++) Cam.Node("Intro Cam Node " + i, null, Vector3.up * i, false); });
		Engine.Run(1.1f);
		MainCamera.StartIntro();
		Engine.Run(1);
		Tap("c");
		Engine.Run(13);
		Assert.Equal("temp cam shakeNode: Tail", Cam.Parent());
		TestScene.Fresh();
		Engine.Build(() => { Cam.Make("Intro"); Cam.Node("Intro", null, Vector3.zero, false); });
		Engine.Run(1.1f);
		// Tapping c when no node is in the cycle must return within 5 s, so the search for a cycle
		// node must end.
		Assert.True(System.Threading.Tasks.Task.Run(() => Tap("c")).Wait(5000));
	}

	// A node 5 m back and 2 m up on a target facing +z: behind its travel when fast, behind its facing when slow.
	[Fact]
	public void CameraNodeFollowsBehind()
	{
		TestScene.Fresh();
		CameraNode n = null;
		Engine.Build(() => { n = Cam.Node("Follow", null, Vector3.zero); n.dollyDistance = 5; n.craneDistance = 2; });
		Transform t = n.transform;
		// Each call moves the target 10 steps along +x at speed/60 per step (60 steps per second)
		// and returns the node's offset from the target.
		Vector3 Drive(float speed)
		{
			for (int i = 0; i < 10; i++) { t.position += Vector3.right * speed / 60; Engine.Step(); }
			return n.position - t.position;
		}
		// At 10 and 5 m/s the node is 5 m behind the travel direction (-x). At 0 and 3 m/s it is 5
		// m behind the target's facing (-z). The switch falls between 3 and 5 m/s.
		Rig.Near(new Vector3(-5, 2, 0), Drive(10));
		// While moving fast, the node also looks along the travel direction, +x.
		Rig.Near(Vector3.right, (n.rotation * Vector3.forward));
		Rig.Near(new Vector3(0, 2, -5), Drive(0));
		Rig.Near(new Vector3(0, 2, -5), Drive(3));
		Rig.Near(new Vector3(-5, 2, 0), Drive(5));
	}

	// Sway set on a still node: its shake node moves every frame, by small smooth steps.
	[Fact]
	public void CameraNodeSways()
	{
		TestScene.Fresh();
		CameraNode n = null;
		Engine.Build(() => { n = Cam.Node("Sway", null, Vector3.zero); n.swayMoveAmount = 0.5f; });
		Engine.Step();
		Vector3 last = n.camNode.localPosition, first = last;
		for (int i = 0; i < 120; i++)
		{
			Engine.Step();
			float step = (n.camNode.localPosition - last).magnitude;
			// Every frame the shake node must move, by more than 1e-6 but less than 0.02.
			Assert.InRange(step, 1e-6f, 0.02f);
			last = n.camNode.localPosition;
		}
		Assert.True((last - first).magnitude > 0.01f);
	}

	[Fact]
	public void TracksideCameraAheadAndSlowMotion()
	{
		TestScene.Fresh();
		Car car = null;
		Engine.Build(() => { Rig.Track(0, Rig.Box(30, 50)); car = Rig.Bike(); Cam.Make("TailCamNode").gameObject.AddComponent<AutoExposure>().enabled = false; });
		Engine.Run(1);
		GameControl.cars = new[] { car };
		RacerProgress rp = car.GetComponent<RacerProgress>();
		DynamicTracksideCamera tc = null;
		Engine.Build(() => tc = Cam.Node("Trackside", null, Vector3.zero, false).gameObject.AddComponent<DynamicTracksideCamera>());
		float t0 = Time.time;
		// On the first pass progress is unchanged (i = 0). On the second it jumps by 0.3, and the
		// camera must again be about 30 m ahead.
		for (int i = 0; i < 2; i++)
		{
			rp.raceProgress += i * 0.3f;
			Engine.Step();
			// 30 / Track.routeLength turns 30 m into progress units. The horizontal distance must
			// round to 12.0 and the height must lie between 0.5 and 4.5.
			Vector3 d = tc.transform.position - Track.GetPosition(rp.raceProgress + 30 / Track.routeLength);
			Assert.Equal(12, new Vector2(d.x, d.z).magnitude, 1);
			Assert.InRange(d.y, 0.5f, 4.5f);
		}
		int early = 0, slow = 0, normal = 0;
		while (Time.time < t0 + 12)
		{
			Engine.Step();
			// Slow motion means timeScale 0.1 together with fixedDeltaTime 0.002. Normal means 1
			// and 0.02.
			bool s = Time.timeScale == 0.1f && Time.fixedDeltaTime == 0.002f;
			// Slow motion must not occur in the first 5.9 s. After that it may only occur within
			// the first 0.4 s of each 4 s window of Time.time.
			if (Time.time < t0 + 5.9f) early += s ? 1 : 0;
			else if (s) { slow++; Assert.True(Mathf.Repeat(Time.time, 4) < 0.4f); }
			else normal += Time.timeScale == 1 && Time.fixedDeltaTime == 0.02f ? 1 : 0;
		}
		Assert.True(early == 0 && slow > 100 && normal > 100, early + " " + slow + " " + normal);
		// A pause (time scale 0) holds; after it the slow motion comes back.
		Time.timeScale = 0;
		Engine.Run(1);
		Assert.Equal(0, Time.timeScale);
		Time.timeScale = 1;
		// Within 300 steps of unpausing, the camera must put timeScale back to 0.1.
		for (int i = 0; i < 300 && Time.timeScale == 1; i++) Engine.Step();
		Assert.Equal(0.1f, Time.timeScale);
	}

	[Fact]
	public void FogColourFollowsSun()
	{
		TestScene.Fresh();
		CameraFogRotate fog = null;
		// The camera in the first loop pass faces the same way as the sun. It looks along the
		// light, so it gets fogAwayFromSun (blue) times multiply 0.5.
		Quaternion sun = Quaternion.Euler(30, 60, 0);
		Engine.Build(() =>
		{
			var s = new GameObject("Sun");
			s.AddComponent<Light>();
			s.transform.rotation = sun;
			fog = new GameObject("Cam").AddComponent<CameraFogRotate>();
			fog.fogTowardsSun = Color.red;
			fog.fogAwayFromSun = Color.blue;
			fog.multiply = 0.5f;
		});
		string seen = "";
		// The three turns are 0°, 90° and 180° from the sun's facing.
		foreach (Quaternion q in new[] { sun, sun * Quaternion.Euler(0, 90, 0), sun * Quaternion.Euler(0, 180, 0) })
		{
			fog.transform.rotation = q;
			Engine.Step();
			seen += RenderSettings.fogColor;
		}
		// The expected string is blue×0.5, then the even mix (red+blue)×0.25 at 90°, then red×0.5
		// at 180°, compared as Color strings.
		Assert.Equal("" + Color.blue * 0.5f + (Color.red + Color.blue) * 0.25f + Color.red * 0.5f, seen);
	}

	// A white view moving at 40 m/s and a black one standing still.
	[Fact]
	public void AutoExposureFollowsBrightnessAndSpeed()
	{
		TestScene.Fresh();
		AutoExposure[] ae = new AutoExposure[2];
		Engine.Build(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				var g = new GameObject("View " + i);
				Camera c = g.AddComponent<Camera>();
				c.clearFlags = CameraClearFlags.SolidColor;
				c.backgroundColor = i == 0 ? Color.white : Color.black;
				g.AddComponent<ColorCorrectionCurves>();
				g.AddComponent<BloomAndLensFlares>();
				g.AddComponent<Vignetting>();
				ae[i] = g.AddComponent<AutoExposure>();
				ae[i].adjustSpeed = 1;
			}
		});
		// 300 steps of 40/60 m move view 0 by 200 m in 5 s, that is 40 m/s. View 1 never moves.
		for (int i = 0; i < 300; i++) { ae[0].transform.position += Vector3.right * 40 / 60f; Engine.Step(); }
		float[] e = { ae[0].exposure, ae[1].exposure };
		BloomAndLensFlares[] b = { ae[0].GetComponent<BloomAndLensFlares>(), ae[1].GetComponent<BloomAndLensFlares>() };
		ColorCorrectionCurves[] cc = { ae[0].GetComponent<ColorCorrectionCurves>(), ae[1].GetComponent<ColorCorrectionCurves>() };
		Vignetting[] v = { ae[0].GetComponent<Vignetting>(), ae[1].GetComponent<Vignetting>() };
		// The bright, fast view ends near exposure 1, bloom near 1, red curve 0.5 at 0.55 and
		// vignette blur above 0.09. The dark, still view ends near 0, bloom near 2, curve 1 and
		// blur 0.
		Assert.True(e[0] > 0.95f && e[1] < 0.05f, e[0] + " " + e[1]);
		Assert.True(b[0].bloomIntensity < 1.05f && b[1].bloomIntensity > 1.95f);
		Assert.Equal(0.5f, cc[0].redChannel.Evaluate(0.55f), 1);
		Assert.Equal(1, cc[1].redChannel.Evaluate(0.55f), 1);
		Assert.True(v[0].blur > 0.09f && v[1].blur == 0, v[0].blur + " " + v[1].blur);
		// 5 m under water: tint (0.6, 0.8, 0.8) at half strength, bloom doubled.
		ae[1].underwaterEffects = true;
		ae[1].water = new GameObject("Water").transform;
		ae[1].water.position = Vector3.up * 5;
		Engine.Step();
		// The red curve goes from 1 to 1×0.6×0.5 = 0.3 and the blue curve to 0.8×0.5 = 0.4. Bloom
		// goes from about 2 to above 3.9.
		Assert.Equal(0.3f, cc[1].redChannel.Evaluate(0.55f), 2);
		Assert.Equal(0.4f, cc[1].blueChannel.Evaluate(0.55f), 2);
		Assert.True(b[1].bloomIntensity > 3.9f, "" + b[1].bloomIntensity);
	}
}
