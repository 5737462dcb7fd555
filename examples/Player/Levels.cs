// The host's levels and prefabs: it does the engine's part (the scenes an editor would have saved), with blank placeholder art.
using UnityEngine;

static class Levels
{
	/// <summary>
	/// MakePrefabs fills these and Game reads them, so MakePrefabs has to run before Game.
	/// Otherwise Game hands null prefabs to GameControl, Track, XInput and Kinect.
	/// </summary>
	static Car car;
	static Transform titleScreen, selectCar, trackside, ingameGui, item, deviceModel;
	static KinectSkeleton skeleton;
	static Texture2D[] skins = new Texture2D[8];
	/// <summary>
	/// MakePrefabs also sets this field. Any GuiItem built before that, for instance by Loader,
	/// gets a null orthoMaterialSource.
	/// </summary>
	static Material guiMaterial;

	static Texture2D Tex(string name, int w = 128, int h = 128) { return new Texture2D(w, h) { name = name }; }
	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, seconds); }
	static Material Mat(string name) { return new Material { name = name }; }

	/// <summary>
	/// The parent is set before the local position, so the position is relative to the parent. With
	/// a null parent, as Loader, IntroNode and the game message use, it is a world position.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = localPosition;
		return g;
	}

	// A shape seen by the camera only: mesh and renderer, no collider.
	static GameObject Shape(string name, PrimitiveType type, Transform parent, Vector3 localPosition, Vector3 scale, Material mat)
	{
		GameObject g = Obj(name, parent, localPosition);
		g.transform.localScale = scale;
		g.AddComponent<MeshFilter>().mesh = Mesh.Primitive(type);
		g.AddComponent<MeshRenderer>().sharedMaterial = mat;
		return g;
	}

	// Position and size in design pixels (1024 x 768, from ProjectMetadata), as GuiItem reads them.
	static GuiItem Gui(string name, Transform parent, float x, float y, float w, float h, Texture2D tex, string text = null)
	{
		// x and y go into the local position with z 0. Each call makes its own GUIStyle, centred
		// with white text, so editing one item's style leaves the others as they are.
		GuiItem g = Obj(name, parent, new Vector3(x, y, 0)).AddComponent<GuiItem>();
		g.size = new Vector2(w, h);
		g.texture = tex;
		g.text = text;
		g.orthoMaterialSource = guiMaterial;
		g.style = new GUIStyle { alignment = TextAnchor.MiddleCenter };
		g.style.normal.textColor = Color.white;
		return g;
	}

	/// <summary>
	/// Every action made here fires on mouse up and names its function as a string, so renaming the
	/// method on the target is not caught at compile time.
	/// </summary>
	static GuiAction Act(GameObject target, string function)
	{
		return new GuiAction { onMouse = MouseAction.Up, target = target, function = function };
	}

	/// <summary>
	/// The arguments map in order to dollyDistance, craneDistance, tiltAngle, fieldOfView and
	/// inlcludeInCycleCams. renderersToDisable gets an empty array rather than staying null.
	/// </summary>
	static CameraNode Node(string name, Transform parent, Vector3 localPosition, float dolly, float crane, float tilt, float fov, bool inCycle)
	{
		CameraNode n = Obj(name, parent, localPosition).AddComponent<CameraNode>();
		n.dollyDistance = dolly;
		n.craneDistance = crane;
		n.tiltAngle = tilt;
		n.fieldOfView = fov;
		n.inlcludeInCycleCams = inCycle;
		n.renderersToDisable = new Renderer[0];
		return n;
	}

	/// <summary>
	/// MarkPrefab flags the new root, so LoadLevelNow never destroys it. Wants also turns down the
	/// root's scripts, so they get no Awake, Start or Update while it stays a prefab.
	/// </summary>
	static GameObject Prefab(string name)
	{
		return Engine.MarkPrefab(new GameObject(name));
	}

	// Body (its material named for the skin), rider and four wheels 0.35 m in radius.
	static void Bike(Transform root)
	{
		Shape("Body", PrimitiveType.Cube, root, new Vector3(0, 0.55f, 0), new Vector3(1.1f, 0.5f, 1.8f), Mat("Quad Bike Body"));
		Shape("Rider", PrimitiveType.Capsule, root, new Vector3(0, 1.3f, -0.2f), new Vector3(0.5f, 0.5f, 0.5f), Mat("Rider"));
		Material tyre = Mat("Tyre");
		// Each wheel name gives its place. The second letter picks the side (L at x -0.55, else
		// 0.55) and the first picks the end (F at z 0.7, else -0.7), so "RL" sits at (-0.55, 0,
		// -0.7).
		foreach (string w in new[] { "FL", "FR", "RL", "RR" })
			Shape("Wheel " + w, PrimitiveType.Sphere, root, new Vector3(w[1] == 'L' ? -0.55f : 0.55f, 0, w[0] == 'F' ? 0.7f : -0.7f), Vector3.one * 0.7f, tyre);
	}

	public static void MakePrefabs()
	{
		// Build holds script messages until the lambda returns, so everything made inside has its
		// fields set before any Awake or OnEnable.
		Engine.Build(() =>
		{
			guiMaterial = Mat("GUI Material");
			// Eight 256 by 256 skins sit at indexes 0 to 7, named Quad Skin 1 to Quad Skin 8.
			for (int i = 0; i < 8; i++) skins[i] = Tex("Quad Skin " + (i + 1), 256, 256);

			GameObject c = Prefab("Quad Bike");
			Rigidbody rb = c.AddComponent<Rigidbody>();
			rb.mass = 100;
			rb.drag = 0.1f;
			BoxCollider box = c.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.6f, 0);
			box.size = new Vector3(1.2f, 0.8f, 2f);
			car = c.AddComponent<Car>();
			// Keys as given: 0.6 at time 0, rising to 1 by 0.5, flat to 0.9, then falling to 0.2
			// at 1.
			car.engineTorqueCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(0.5f, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.2f));
			car.throttleClip = Clip("Engine Throttle", 2);
			car.coastClip = Clip("Engine Coast", 2);
			c.AddComponent<RacerProgress>();
			c.AddComponent<AICarInput>();
			UserCarInput user = c.AddComponent<UserCarInput>();
			user.collectItemSound = Clip("Collect Item", 0.5f);
			user.engineSound = Clip("Engine", 2);
			user.skidSound = Clip("Skid", 1);
			user.steerRouteWidth = 12;
			user.steerSpeed = 60;
			// The prefab carries both AICarInput and UserCarInput, and only UserCarInput is turned
			// off.
			user.enabled = false;
			Bike(c.transform);
			// The name TailCamNode must stay equal to the defaultGameCameraName set on MainCamera
			// in Game. Both nodes hang at local (0, 1, 0). The boost node sits closer (dolly 3 and
			// crane 1.2, against 6 and 2.5), has a wider field of view of 80 and judders by 0.05.
			Node("TailCamNode", c.transform, new Vector3(0, 1, 0), 6, 2.5f, 8, 65, true);
			Node("BoostCamNode", c.transform, new Vector3(0, 1, 0), 3, 1.2f, 5, 80, true).judderMoveAmount = 0.05f;

			GameObject t = Prefab("Title Screen");
			Gui("Title Logo", t.transform, 512, 560, 512, 256, Tex("Title Logo", 512, 256));
			Gui("Press Space", t.transform, 512, 300, 600, 40, null, "PRESS SPACE TO START");
			GuiItem start = Gui("Start Button", t.transform, 512, 200, 256, 64, Tex("Start Button", 256, 64));
			start.gameObject.AddComponent<ContinueButton>();
			// The action targets the button's own object, the one that just got ContinueButton,
			// and calls Click there. The in-game buttons below follow the same pattern.
			start.actions = new[] { Act(start.gameObject, "Click") };
			titleScreen = t.transform;

			GameObject s = Prefab("Select Bike");
			// The root is raised by the 0.35 m wheel radius, so the wheels, centred at local y 0,
			// touch y 0.
			s.transform.position = new Vector3(0, 0.35f, 0);
			s.AddComponent<SelectCar>();
			Bike(s.transform);
			Node("Select Cam Node", s.transform, new Vector3(0, 0.8f, 0), 4, 1, 5, 50, false);
			selectCar = s.transform;

			GameObject tc = Prefab("Trackside Camera");
			tc.AddComponent<DynamicTracksideCamera>();
			// CameraNode goes on the root itself. Only a field of view of 30 and an empty renderer
			// list are set; the other fields keep their defaults.
			CameraNode tn = tc.AddComponent<CameraNode>();
			tn.renderersToDisable = new Renderer[0];
			tn.fieldOfView = 30;
			trackside = tc.transform;

			GameObject g = Prefab("Ingame GUI");
			Gui("PositionDisplay", g.transform, 90, 710, 160, 60, null, "");
			Gui("LapDisplay", g.transform, 920, 710, 200, 60, null, "");
			GuiItem cont = Gui("Continue Button", g.transform, 512, 120, 256, 64, Tex("Continue Button", 256, 64));
			cont.gameObject.AddComponent<ContinueButton>();
			cont.actions = new[] { Act(cont.gameObject, "Click") };
			// Both buttons start disabled, while PositionDisplay and LapDisplay start with empty
			// text rather than null.
			cont.enabled = false;
			GuiItem more = Gui("Play More Games", g.transform, 900, 60, 192, 64, Tex("Play More Games", 192, 64));
			more.gameObject.AddComponent<ClickableLogo>();
			more.actions = new[] { Act(more.gameObject, "Click") };
			more.enabled = false;
			ingameGui = g.transform;

			GameObject n = Prefab("Nitro");
			n.tag = "Item";
			// The trigger sits on the unscaled root with radius 1, so the scale of the can, a
			// child object, does not shrink it.
			SphereCollider trigger = n.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 1;
			Shape("Nitro Can", PrimitiveType.Cylinder, n.transform, Vector3.zero, new Vector3(0.4f, 0.3f, 0.4f), Mat("Nitro"));
			item = n.transform;

			GameObject d = Prefab("Device Model");
			Shape("Device", PrimitiveType.Cube, d.transform, Vector3.zero, new Vector3(1.2f, 0.1f, 0.6f), Mat("Device"));
			// Passing true makes GetComponentsInChildren return the root and every child, active
			// or not, so the whole model moves to the XInput layer. Objects added later keep their
			// own layer.
			foreach (Transform x in d.GetComponentsInChildren<Transform>(true)) x.gameObject.layer = LayerMask.NameToLayer("XInput");
			deviceModel = d.transform;

			// The KinectSkeleton component is kept rather than its transform, because that is what
			// Game assigns to Kinect.skeletonPrefab.
			skeleton = Prefab("Kinect Skeleton").AddComponent<KinectSkeleton>();
			skeleton.skeletonDisplayType = KinectSkeleton.SkeletonDisplayType.BasicNonSolid;
			skeleton.skeletonMaterial = Mat("Skeleton");
			skeleton.scale = Vector3.one;
		});
	}

	// Level 0: the loader bar and the start button it shows when level 1 is ready.
	public static void Loader()
	{
		// Neither item has a parent, so x and y are world positions. When Loader runs through
		// Engine.LoadLevelNow, Build holds script messages until startButton below is set.
		GuiItem bar = Gui("Loader Bar", null, 512, 300, 400, 24, Tex("Loader Bar", 400, 24));
		GuiItem start = Gui("Start Button", null, 512, 200, 256, 64, Tex("Start Button", 256, 64));
		// The start button's action calls StartGame on the bar's object, where LoaderBar is added,
		// not on the button itself.
		start.actions = new[] { Act(bar.gameObject, "StartGame") };
		start.gameObject.active = false;
		bar.gameObject.AddComponent<LoaderBar>().startButton = start.gameObject;
	}

	// A point of the route loop (an ellipse 160 m by 100 m round the origin), a from 0 to 1 along it.
	static Vector3 Route(float a, float y)
	{
		// a is scaled to radians, so a = 0 gives (80, y, 0) and a = 0.25 gives (0, y, 50). Values
		// outside 0 to 1 wrap round the same loop.
		float r = a * 2 * Mathf.PI;
		return new Vector3(Mathf.Cos(r) * 80, y, Mathf.Sin(r) * 50);
	}

	/// <summary>
	/// The node has no parent, zero dolly, crane and tilt, and a field of view of 50, and it stays
	/// out of the cycle. Its rotation faces lookAt from position.
	/// </summary>
	static CameraNode IntroNode(int i, Vector3 position, Vector3 lookAt)
	{
		CameraNode n = Node("Intro Cam Node " + i, null, position, 0, 0, 0, 50, false);
		n.transform.rotation = Quaternion.LookRotation(lookAt - position);
		return n;
	}

	// Level 1: the game.
	public static void Game(bool netInput)
	{
		GameObject control = new GameObject("GameControl");
		GameControl gc = control.AddComponent<GameControl>();
		gc.carPrefab = car;
		// Clone copies the array, not the textures. GameControl can swap entries without touching
		// skins, but both arrays point at the same Texture2D objects.
		gc.skins = (Texture2D[])skins.Clone();
		gc.titleScreenStuff = titleScreen;
		gc.selectCarPrefab = selectCar;
		gc.tracksideCamPrefab = trackside;
		gc.ingameGui = ingameGui;
		gc.startBeepLow = Clip("Start Beep Low", 0.3f);
		gc.startBeepHigh = Clip("Start Beep High", 0.6f);
		gc.titleScreenMusic = Clip("Title Music", 60);
		gc.raceStartMusic = Clip("Race Start Music", 15);
		gc.raceEndWinMusic = Clip("Race Win Music", 30);
		gc.raceEndLoseMusic = Clip("Race Lose Music", 30);
		gc.gameEndWinMusic = Clip("Game Win Music", 40);
		string[] toggles = { "Music", "Sound", "Pause" };
		// Three buttons sit at x 900, 950 and 1000, y 730, and call ToggleMusic, ToggleSound or
		// TogglePause on GameControl's object.
		for (int i = 0; i < 3; i++)
		{
			GuiItem b = Gui(toggles[i] + " Button", control.transform, 900 + 50 * i, 730, 40, 40, null);
			b.extraTextures = new[] { new NamedTexture { name = "on", texture = Tex(toggles[i] + " On", 64, 64) },
				new NamedTexture { name = "off", texture = Tex(toggles[i] + " Off", 64, 64) } };
			// extraTextures holds "on" at index 0 and "off" at index 1. Music and Sound start
			// showing "on", while Pause (i = 2) starts showing "off".
			b.texture = b.extraTextures[i == 2 ? 1 : 0].texture;
			b.actions = new[] { Act(control, "Toggle" + toggles[i]) };
		}

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 30, -120);
		cam.AddComponent<Camera>().fieldOfView = 65;
		cam.AddComponent<AudioListener>();
		// This must match the TailCamNode name given to the car prefab's camera node in
		// MakePrefabs.
		cam.AddComponent<MainCamera>().defaultGameCameraName = "TailCamNode";
		cam.AddComponent<ColorCorrectionCurves>();
		cam.AddComponent<BloomAndLensFlares>();
		cam.AddComponent<Vignetting>();
		AutoExposure ae = cam.AddComponent<AutoExposure>();
		ae.adjustSpeed = 1;
		CameraFogRotate fog = cam.AddComponent<CameraFogRotate>();
		fog.fogTowardsSun = new Color(1f, 0.9f, 0.75f);
		fog.fogAwayFromSun = new Color(0.6f, 0.7f, 0.85f);

		GameObject sun = new GameObject("Sun");
		sun.transform.rotation = Quaternion.Euler(50, 30, 0);
		Light light = sun.AddComponent<Light>();
		light.type = LightType.Directional;
		light.shadows = LightShadows.Soft;

		GameObject terrain = new GameObject("Terrain");
		terrain.transform.position = new Vector3(-200, 0, -200);
		terrain.AddComponent<Terrain>();

		GameObject ground = new GameObject("Ground");
		ground.layer = LayerMask.NameToLayer("Ground");
		// A centre of -0.5 and a height of 1 put the box's top face at y 0, spanning -200 to 200
		// in x and z.
		BoxCollider gb = ground.AddComponent<BoxCollider>();
		gb.center = new Vector3(0, -0.5f, 0);
		gb.size = new Vector3(400, 1, 400);

		GameObject track = new GameObject("Track");
		// Sixteen markers are zero-padded (Track Marker 01 to 16) so that name order follows index
		// order. Marker i sits at Route(i / 16, 0.5), so marker 05 (i = 4) lands at (0, 0.5, 50).
		for (int i = 0; i < 16; i++)
			Obj("Track Marker " + (i + 1).ToString("00"), track.transform, Route(i / 16f, 0.5f));
		Track tr = track.AddComponent<Track>();
		tr.trackWidth = 12;
		tr.itemPrefab = item;
		// Four items are placed on the loop at height 1. For example, a = 0.2 gives about (24.7,
		// 1, 47.6).
		foreach (float a in new[] { 0.2f, 0.45f, 0.7f, 0.9f })
			Object.Instantiate(item, Route(a, 1), Quaternion.identity);

		// The grid sits 8% of the loop behind a = 0: Route(-0.08, 0) gives about (70.1, 0, -24.1).
		// The first three intro nodes look straight at it, and the fourth looks at a point 20 m
		// further along z.
		Vector3 grid = Route(-0.08f, 0);
		IntroNode(1, grid + new Vector3(25, 8, -25), grid);
		IntroNode(2, grid + new Vector3(12, 2, 15), grid);
		IntroNode(3, grid + new Vector3(-10, 1.5f, 30), grid);
		IntroNode(4, grid + new Vector3(-8, 12, -30), grid + new Vector3(0, 0, 20));

		// The message is centred at 512, 384, the middle of the design screen.
		GuiItem message = Gui("GameMessage", null, 512, 384, 900, 300, null, "");
		message.gameObject.AddComponent<GameMessage>();

		GameObject perf = new GameObject("Performance");
		perf.AddComponent<QBPerformanceSettings>();
		Performance p = perf.AddComponent<Performance>();
		p.started = true;
		p.showFPS = true;

		XInput xi = new GameObject("XInput").AddComponent<XInput>();
		xi.deviceModelPrefab = deviceModel;
		xi.deviceModelOffset = new Vector3(0, 0, 3);

		GameObject kinect = new GameObject("Kinect");
		kinect.transform.position = new Vector3(0, 100, 0);
		Kinect k = kinect.AddComponent<Kinect>();
		k.skeletonPrefab = skeleton;
		// netInput is Game's only argument and goes straight to the Kinect component.
		k.netInput = netInput;
	}
}
