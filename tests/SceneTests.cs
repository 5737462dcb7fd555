// In-process tests of scene scripts: the quality ladder (Performance, QBPerformanceSettings), Audio, CustomCombineChildren, RotateObject, LinkedSpriteManager.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
	static QBPerformanceSettings Quality(int saved, bool performanceFirst = false)
	{
		// Each call sets PLAYERPREFS_PATH to a new temp file name before any prefs are written, so
		// a "quality" value saved by an earlier test does not carry into this scene.
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.GetTempFileName());
		// A negative argument writes no "quality" key, which is how the first test gets the start
		// level used when nothing is saved (3).
		if (saved >= 0) PlayerPrefs.SetInt("quality", saved);
		QBPerformanceSettings q = null;
		// Quality builds one scene with a camera carrying four effects, a light, a terrain and a
		// particle object, then adds Performance and QBPerformanceSettings to one object. Their
		// add order follows performanceFirst, and one Engine.Step runs the first frame before the
		// settings component is returned.
		Engine.Build(() =>
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<ColorCorrectionCurves>();
			cam.AddComponent<BloomAndLensFlares>();
			cam.AddComponent<Vignetting>();
			cam.AddComponent<AutoExposure>();
			new GameObject("Sun").AddComponent<Light>();
			new GameObject("Terrain").AddComponent<Terrain>();
			GameObject smoke = new GameObject("Smoke");
			smoke.AddComponent<ParticleEmitter>();
			smoke.AddComponent<ParticleRenderer>();
			GameObject perf = new GameObject("Performance");
			if (performanceFirst) perf.AddComponent<Performance>().started = true;
			q = perf.AddComponent<QBPerformanceSettings>();
			if (!performanceFirst) perf.AddComponent<Performance>().started = true;
		});
		Engine.Step();
		return q;
	}

	static string On(bool b) { return b ? "1" : "0"; }

	/// <summary>
	/// Effects packs the visible quality state into one string: the level name, eight 0/1 flags
	/// (emitter, smoke renderer, bloom, vignetting, colour curves, auto exposure, soft sun shadows,
	/// dual lightmaps), then the pixel light count and the tree billboard distance.
	/// </summary>
	static string Effects()
	{
		Camera cam = Camera.main;
		GameObject smoke = GameObject.Find("Smoke");
		return QualitySettings.currentLevel + " " + On(smoke.GetComponent<ParticleEmitter>().enabled) + On(smoke.renderer.enabled)
			+ On(cam.GetComponent<BloomAndLensFlares>().enabled) + On(cam.GetComponent<Vignetting>().enabled) + On(cam.GetComponent<ColorCorrectionCurves>().enabled)
			+ On(cam.GetComponent<AutoExposure>().enabled) + On(GameObject.Find("Sun").light.shadows == LightShadows.Soft)
			+ On(LightmapSettings.lightmapsMode == LightmapsMode.Dual) + " " + QualitySettings.pixelLightCount + " " + Terrain.activeTerrain.treeBillboardDistance;
	}

	/// <summary>
	/// Ladder is indexed by quality level 0 to 6, and the tests expect the same index in
	/// CurrentSetting and in the saved "quality" pref. For example, level 3 shows "Good 11100000 1
	/// 150".
	/// </summary>
	static readonly string[] Ladder =
	{
		"Simple 00000000 0 0", "Simple 11000000 0 0", "Good 11000000 0 150", "Good 11100000 1 150",
		"Good 11100011 1 150", "Good 11111111 1 150", "Fantastic 11111111 1 150",
	};

	/// <summary>
	/// Key down and key up fall on separate steps, so each Tap is seen as one press.
	/// </summary>
	static void Tap(string key)
	{
		Input.SetKey(key, true);
		Engine.Step();
		Input.SetKey(key, false);
		Engine.Step();
	}

	[Fact]
	public void Performance_KeysWalkTheQualityLadderAndSaveIt()
	{
		TestScene.Fresh();
		QBPerformanceSettings q = Quality(-1);
		Assert.Equal(3, q.CurrentSetting);
		// The loop taps "=" once more at level 6 and then still expects 6, so the ladder stops at
		// its top. The downward loop likewise stops at 0.
		for (int level = 3; level <= 6; level++)
		{
			Assert.Equal(Ladder[level], Effects());
			Assert.Equal(level, PlayerPrefs.GetInt("quality"));
			Tap("=");
		}
		Assert.Equal(6, q.CurrentSetting);
		for (int level = 6; level >= 0; level--)
		{
			Assert.Equal(Ladder[level], Effects());
			Assert.Equal(level, PlayerPrefs.GetInt("quality"));
			Tap("-");
		}
		Assert.Equal(0, q.CurrentSetting);
		Assert.Equal(0, PlayerPrefs.GetInt("quality"));
	}

	[Fact]
	public void Performance_StartsAtTheSavedLevelAndMovesItselfPastTheThresholds()
	{
		TestScene.Fresh();
		QBPerformanceSettings q = Quality(5);
		Performance p = q.GetComponent<Performance>();
		Assert.Equal(5, q.CurrentSetting);
		Assert.Equal(Ladder[5], Effects());
		// With the default thresholds, 4.2 s of frames moves level 5 up one step and saves it.
		// Raising both thresholds then moves it down. Lowering only the down threshold to 22 then
		// holds it at 5.
		Engine.Run(4.2f);
		Assert.Equal(6, q.CurrentSetting);
		Assert.Equal(6, PlayerPrefs.GetInt("quality"));
		p.adjustDownFpsThreshold = 70;
		p.adjustUpFpsThreshold = 100;
		Engine.Run(4.2f);
		Assert.Equal(5, q.CurrentSetting);
		p.adjustDownFpsThreshold = 22;
		Engine.Run(4.2f);
		Assert.Equal(5, q.CurrentSetting);
		// The same start when the controller starts before the settings.
		TestScene.Fresh();
		q = Quality(5, true);
		Assert.Equal(5, q.CurrentSetting);
		Assert.Equal(Ladder[5], Effects());
	}

	[Fact]
	public void Audio_VolumeRollsOffWithDistanceWithinItsLimits()
	{
		TestScene.Fresh();
		new GameObject("Listener").AddComponent<AudioListener>();
		GameObject g = new GameObject("Engine Sound");
		Audio a = Audio.AddAudio(g);
		a.minVolume = 0.25f;
		Engine.Step();
		// at moves the sound along x away from the listener at the origin and steps one frame, so
		// the volume read back is the one computed for that distance.
		Func<float, float> at = d =>
		{
			g.transform.position = new Vector3(d, 0, 0);
			Engine.Step();
			return a.audioSource.volume;
		};
		// Expected volumes as the code is set now: 1 at 0.5, 0.5 at 2, 0.25 at 4, and 0.1 at 20,
		// which is below minVolume.
		Assert.Equal(1f, at(0.5f), 3);
		Assert.Equal(0.5f, at(2), 3);
		Assert.Equal(0.25f, at(4), 3);
		Assert.Equal(0.1f, at(20), 3);
		// Raising rolloffThreshold to 2 makes distance 4 give the volume that distance 2 gave
		// before.
		a.rolloffThreshold = 2;
		Assert.Equal(0.5f, at(4), 3);
		a.RolloffFactor = 3;
		// The expected value is computed here from RolloffFactor 3 at distance 4, not written as a
		// literal.
		Assert.Equal(Mathf.Pow(2, Mathf.Log(0.5f, 4f / 3)), at(4), 3);
		a.volume = 0.5f;
		a.fade = 0.5f;
		// Volume 0.5 and fade 0.5 together scale the result at distance 2 to 0.5 times 0.3162.
		Assert.Equal(0.5f * 0.3162f, at(2), 3);
	}

	/// <summary>
	/// Tri is one triangle in the XY plane with every normal along Vector3.back, so each
	/// transformed vertex and normal can be checked by hand.
	/// </summary>
	static Mesh Tri()
	{
		var m = new Mesh();
		m.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
		m.normals = new[] { Vector3.back, Vector3.back, Vector3.back };
		m.uv = new[] { Vector2.zero, Vector2.right, Vector2.up };
		m.triangles = new[] { 0, 1, 2 };
		return m;
	}

	/// <summary>
	/// Each part is turned 90 degrees about Y, so combined vertices only match when the child
	/// transforms are applied.
	/// </summary>
	static GameObject Part(Transform parent, Vector3 pos, Material mat)
	{
		var g = new GameObject("Part");
		g.transform.parent = parent;
		g.transform.localPosition = pos;
		g.transform.localRotation = Quaternion.Euler(0, 90, 0);
		g.AddComponent<MeshFilter>().sharedMesh = Tri();
		g.AddComponent<MeshRenderer>().sharedMaterial = mat;
		return g;
	}

	static void Near(Vector3 want, Vector3 got) { Assert.True((want - got).magnitude < 1e-4f, want + " != " + got); }

	/// <summary>
	/// The finally block puts the old console writer back even when the action throws.
	/// </summary>
	static string Logged(Action a)
	{
		var w = new StringWriter();
		TextWriter o = Console.Out;
		Console.SetOut(w);
		try { a(); }
		finally { Console.SetOut(o); }
		return w.ToString();
	}

	[Fact]
	public void CustomCombineChildren_MergesOneMeshPerMaterialAndUndoes()
	{
		TestScene.Fresh();
		Material red = new Material { name = "red" }, blue = new Material { name = "blue" }, white = new Material { name = "white" };
		GameObject root = new GameObject("Root");
		root.transform.position = new Vector3(10, 0, 0);
		root.transform.rotation = Quaternion.Euler(0, 30, 0);
		var c = root.AddComponent<CustomCombineChildren>();
		GameObject[] parts = { Part(root.transform, Vector3.right, red), Part(root.transform, Vector3.up * 2, red), Part(root.transform, Vector3.forward * 3, blue) };
		// A sphere stretched (2, 1, 1): its surface is x²/4 + y² + z² = r², so the normal at (x, y, z) is along (x/4, y, z).
		GameObject ball = Part(root.transform, Vector3.zero, white);
		ball.transform.localRotation = Quaternion.identity;
		ball.transform.localScale = new Vector3(2, 1, 1);
		ball.GetComponent<MeshFilter>().sharedMesh = Mesh.Primitive(PrimitiveType.Sphere);
		// Combined output objects are tagged "DontCombine", so made finds only the merged meshes
		// and never the source parts.
		Func<MeshFilter[]> made = () => root.GetComponentsInChildren<MeshFilter>().Where(f => f.CompareTag("DontCombine")).ToArray();
		c.Combine();
		Assert.Equal(3, made().Length);
		Mesh r = made().Single(f => f.renderer.sharedMaterial == red).sharedMesh, b = made().Single(f => f.renderer.sharedMaterial == blue).sharedMesh;
		Mesh w = made().Single(f => f.renderer.sharedMaterial == white).sharedMesh;
		// Scaling each position by (0.25, 1, 1) gives the stretched sphere's true normal
		// direction. A match within 1 degree shows the normals were not simply scaled like the
		// positions.
		for (int i = 0; i < w.vertexCount; i++)
			Assert.True(Vector3.Angle(Vector3.Scale(w.vertices[i], new Vector3(0.25f, 1, 1)), w.normals[i]) < 1, "normal " + i + " " + w.normals[i]);
		// The two red parts merge into one mesh: the second triangle's indices are offset by the
		// first part's three vertices.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, r.triangles);
		Assert.Equal(3, b.vertexCount);
		// i / 3 picks the part and i % 3 the vertex. Positions are expected in Root's local space,
		// even though Root sits at x = 10 and is turned 30 degrees.
		for (int i = 0; i < 6; i++)
			Near(root.transform.InverseTransformPoint(parts[i / 3].transform.TransformPoint(Tri().vertices[i % 3])), r.vertices[i]);
		Near(root.transform.InverseTransformDirection(parts[2].transform.TransformDirection(Vector3.back)), b.normals[0]);
		Assert.All(parts, p => Assert.False(p.renderer.enabled));
		// A second Combine only logs "already combined" and leaves the three merged objects as
		// they were.
		Assert.Contains("already combined", Logged(c.Combine));
		Assert.Equal(3, made().Length);
		c.UnCombine();
		// The step lets the removed objects go before made() is checked.
		Engine.Step();
		Assert.Empty(made());
		Assert.All(parts, p => Assert.True(p.renderer.enabled));
	}

	[Fact]
	public void CustomCombineChildren_OneMaterialGoesOnTheObjectItself()
	{
		TestScene.Fresh();
		Material red = new Material { name = "red" };
		GameObject root = new GameObject("Root");
		var c = root.AddComponent<CustomCombineChildren>();
		Part(root.transform, Vector3.zero, red);
		Part(root.transform, Vector3.one, red);
		// With a single material, the merged mesh (6 vertices) goes on Root itself, and Root's
		// child count stays at the two parts.
		c.Combine();
		Assert.Equal(6, root.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Same(red, root.renderer.sharedMaterial);
		Assert.Equal(2, root.transform.childCount);
		c.UnCombine();
		Engine.Step();
		Assert.Null(root.GetComponent<MeshFilter>());
		Assert.Null(root.renderer);
	}

	[Fact]
	public void RotateObject_SpinsByItselfUntilInputTakesOver()
	{
		TestScene.Fresh();
		// The scene clock is run to at least 11 s before the turntable is built.
		if (Time.time < 11) Engine.Run(11 - Time.time);
		RotateObject r = null;
		Engine.Build(() =>
		{
			r = new GameObject("Turntable").AddComponent<RotateObject>();
			r.autoDegreesPerSecond = new Vector3(0, 90, 0);
			r.inputY = RotateObject.RotateMethod.HorizontalAxis;
			r.invertY = true;
			r.rotateYSpeed = 30;
		});
		Engine.Run(1);
		// Auto spin alone gives 90 degrees after one second.
		Assert.Equal(90, r.transform.eulerAngles.y, 1);
		Input.SetKey("right", true);
		Engine.Run(1);
		Input.SetKey("right", false);
		Engine.Run(1);
		// After one second of held input and one second released, the angle is 90 + 1.5 - 30. Auto
		// spin is expected to be switched off for good.
		Assert.Equal(90 + 1.5f - 30, r.transform.eulerAngles.y, 1);
		Assert.Equal(Vector3.zero, r.autoDegreesPerSecond);
	}

	[Fact]
	public void LinkedSpriteManager_WritesBlockAndBillboardCornersEachFrame()
	{
		TestScene.Fresh();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		var m = new GameObject("Sprites").AddComponent<LinkedSpriteManager>();
		GameObject block = new GameObject("Block"), board = new GameObject("Board");
		block.transform.rotation = Quaternion.Euler(0, 90, 0);
		board.transform.position = new Vector3(0, 2, 5);
		// The last argument is false for the block and true for the billboard, per the test name.
		Sprite b = m.AddSprite(block, 2, 1, Vector2.zero, Vector2.one, false);
		Sprite s = m.AddSprite(board, 2, 1, Vector2.zero, Vector2.one, true);
		// The block is moved and the camera turned only after the sprites are added, so correct
		// corners prove they are rewritten each frame.
		block.transform.position = new Vector3(1, 1, 5);
		cam.transform.rotation = Quaternion.Euler(0, 45, 0);
		s.PlayAnim(new[] { new Vector2(0.5f, 0), new Vector2(0.25f, 0.5f) }, 30, false);
		Engine.Run(0.1f);
		Mesh mesh = m.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] v = mesh.vertices;
		// Two sprites of two triangles each give 12 indices.
		Assert.Equal(12, mesh.triangles.Length);
		Vector3[] bc = { b.v1, b.v2, b.v3, b.v4 }, sc = { s.v1, s.v2, s.v3, s.v4 };
		int[] bi = { b.mv1, b.mv2, b.mv3, b.mv4 }, si = { s.mv1, s.mv2, s.mv3, s.mv4 };
		for (int i = 0; i < 4; i++)
		{
			Near(block.transform.TransformPoint(bc[i]), v[bi[i]]);
			Near(board.transform.position + cam.transform.TransformDirection(sc[i]), v[si[i]]);
			// Each billboard corner lies in the plane through the board's position that faces
			// along the camera's forward axis.
			Assert.Equal(0, Vector3.Dot(v[si[i]] - board.transform.position, cam.transform.forward), 4);
		}
		// After 0.1 s of a non-looping two-frame animation at 30 fps, corner mv2 is expected to
		// hold the second frame's offset.
		Assert.Equal(new Vector2(0.25f, 0.5f), mesh.uv[s.mv2]);
	}
}
