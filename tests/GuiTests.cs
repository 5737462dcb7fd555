// In-process tests of the GUI and input scripts: GuiItem, Messages, GameMessage, XInput.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GuiTests
{
	/// <summary>
	/// Targets call their methods by name: "Hit" gets an action's string value, and "Tap" takes no
	/// argument. Each call is recorded in order so the tests can compare the sequence.
	/// </summary>
	public class Recv : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void Hit(string v) { got.Add(v); }
		void Tap() { got.Add("tap"); }
	}

	static Texture2D Tex(string name) { return new Texture2D(64, 64) { name = name }; }

	/// <summary>
	/// The item is built inside Engine.Build at a screen position, 128×64 in size. Its text is its
	/// name, so its draw call can be found in GUI.Record by text.
	/// </summary>
	static GuiItem Item(string name, float x, float y, TextAnchor anchor, Texture2D tex = null, GuiItem.GUIMode mode = GuiItem.GUIMode.OnGUI)
	{
		GuiItem g = null;
		Engine.Build(() =>
		{
			g = new GameObject(name).AddComponent<GuiItem>();
			g.transform.position = new Vector3(x, y, 0);
			g.size = new Vector2(128, 64);
			g.texture = tex;
			g.mode = mode;
			g.text = name;
			g.orthoMaterialSource = new Material();
			g.style = new GUIStyle { alignment = anchor };
		});
		return g;
	}

	static void Near(Rect want, Rect got)
	{
		// Compares the four rect fields one by one, each within 0.01, so float rounding from the
		// scaling does not fail the check.
		Assert.Equal(new[] { want.x, want.y, want.width, want.height }, new[] { got.x, got.y, got.width, got.height }, (a, b) => Math.Abs(a - b) < 0.01f);
	}

	/// <summary>
	/// An OrthoMesh item draws through a separate object named after it; null means no quad was
	/// made.
	/// </summary>
	static GameObject Quad(GuiItem g) { return GameObject.Find(g.name + " ortho mesh obj"); }

	/// <summary>
	/// The text colour's alpha measures the fade of message items.
	/// </summary>
	static float Alpha(GuiItem g) { return g.style.normal.textColor.a; }

	[Fact]
	public void GuiItem_AnchorsKeepTheirEdgeAndScaleWithTheScreen()
	{
		TestScene.Fresh();
		// Clears static state left by earlier tests, so the reference screen size is taken again
		// from this scene.
		GuiItem.originalScreenSize = new Vector2();
		ProjectMetadata.Clear();
		GuiItem low = Item("low", 100, 100, TextAnchor.LowerLeft), mid = Item("mid", 512, 384, TextAnchor.MiddleCenter, Tex("mid"));
		GuiItem up = Item("up", 900, 700, TextAnchor.UpperRight), flip = Item("flip", 100, 100, TextAnchor.LowerLeft, Tex("flip"), GuiItem.GUIMode.OrthoMesh);
		flip.flipH = true;
		mid.angle = 30;
		try
		{
			Engine.Step();
			// At 1024×768 every rect is centred on the item's position: 100 − 64 = 36 and 100 − 32
			// = 68 for the lower-left item.
			Near(new Rect(36, 68, 128, 64), low.spriteRect);
			Near(new Rect(448, 352, 128, 64), mid.spriteRect);
			Near(new Rect(836, 668, 128, 64), up.spriteRect);
			Screen.width = 1920;
			Screen.height = 1080;
			Engine.Step();
			// Scaling follows the height: s = 1080 / 768 = 1.40625, so 128×64 becomes 180×90. The
			// lower-left item keeps its scaled offset from the bottom-left corner. The centred
			// item stays at the screen centre, 960 − 90 = 870. The upper-right item keeps its 124
			// and 68 from the top-right corner, scaled.
			float s = 1080f / 768;
			Near(new Rect(100 * s - 90, 100 * s - 45, 180, 90), low.spriteRect);
			Near(new Rect(870, 495, 180, 90), mid.spriteRect);
			Near(new Rect(1920 - 124 * s - 90, 1080 - 68 * s - 45, 180, 90), up.spriteRect);
			Near(mid.spriteRect, GUI.Record.Find(r => r.text == "mid").rect);
			// Each item is drawn once, by OnGUI or by its ortho quad; flipped, the quad still covers the item's rect.
			Assert.Null(Quad(mid));
			Assert.Contains(GUI.Record, r => r.texture == "mid");
			Assert.DoesNotContain(GUI.Record, r => r.texture == "flip");
			Near(low.spriteRect, flip.spriteRect);
			// Vertices 0 and 3 are opposite corners of the quad. Even flipped, they still span the
			// same rect as the item.
			Vector3[] v = Quad(flip).GetComponent<MeshFilter>().sharedMesh.vertices;
			Near(flip.spriteRect, new Rect(v[0].x, v[0].y, v[3].x - v[0].x, v[3].y - v[0].y));
			// The angle turns the item about the centre of the rect it is drawn in.
			Vector3 c = new Vector3(870 + 90, 495 + 45, 0), turned = GUI.Record.Find(r => r.texture == "mid").matrix.MultiplyPoint(c);
			Assert.True((turned - c).magnitude < 0.01f);
		}
		finally { Screen.width = 1024; Screen.height = 768; }
	}

	[Fact]
	public void GuiItem_PointerSendsItsActions_AndSetTextureOutlastsTheRollover()
	{
		TestScene.Fresh();
		GuiItem.useRealMouse = true;
		Recv target = new GameObject("target").AddComponent<Recv>();
		GuiItem g = Item("button", 200, 200, TextAnchor.LowerLeft, Tex("normal"), GuiItem.GUIMode.OrthoMesh);
		// The texture named "Rollover" replaces the normal texture while the pointer is over the
		// item.
		g.extraTextures = new[] { new NamedTexture { name = "Rollover", texture = Tex("over") }, new NamedTexture { name = "alt", texture = Tex("alt") } };
		var kinds = new[] { MouseAction.Enter, MouseAction.Over, MouseAction.Down, MouseAction.Up, MouseAction.Exit };
		// One action per mouse event, each sending its own event name, so the recorded list shows
		// the order the events came in.
		g.actions = Array.ConvertAll(kinds, k => new GuiAction { onMouse = k, target = target.gameObject, function = "Hit", value = k.ToString() });
		Input.SetMouseButton(0, false);
		// The pointer starts well outside the item, then moves to 200,200, inside its rect of x
		// 136–264 and y 168–232.
		Input.SetMouse(new Vector2(10, 10));
		Engine.Step();
		Input.SetMouse(new Vector2(200, 200));
		Engine.Step();
		Assert.Equal("over", g.texture.name);
		Assert.Equal("over", Quad(g).renderer.sharedMaterial.mainTexture.name);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
		g.SetTexture("alt");
		Input.SetMouse(new Vector2(10, 10));
		Engine.Step();
		// Over is sent every frame the pointer is inside, ahead of that frame's Down or Up. Enter
		// and Exit come only on the crossing frames.
		Assert.Equal("Enter Over Over Down Over Up Exit", string.Join(" ", target.got));
		// A texture set by SetTexture while the pointer is over the item stays after the pointer
		// leaves, instead of reverting to the normal one.
		Assert.Equal("alt", g.texture.name);
		Assert.Equal("alt", Quad(g).renderer.sharedMaterial.mainTexture.name);
	}

	[Fact]
	public void GuiItem_HeldKeySendsDownEachFrameWherever()
	{
		TestScene.Fresh();
		Recv target = new GameObject("target").AddComponent<Recv>();
		GuiItem g = Item("key", 200, 200, TextAnchor.LowerLeft, Tex("k"));
		g.keyPress = "space";
		g.actions = new[] { new GuiAction { onMouse = MouseAction.Down, target = target.gameObject, function = "Hit", value = "down" } };
		// The pointer is far from the item, so only the key can trigger the Down action.
		Input.SetMouse(new Vector2(900, 700));
		Input.SetKey("space", true);
		Engine.Run(0.05f);
		Input.SetKey("space", false);
		Engine.Run(0.05f);
		// Down repeats for each frame the key is held, with none after it is let go.
		Assert.Equal(3, target.got.Count);
	}

	[Fact]
	public void Messages_GetFormatsKnownKeysAndMarksMissingOnes()
	{
		Messages.SetAll(new Hashtable { { "t3.score", "Score {0} of {1}" } });
		// A second SetAll adds to the table rather than replacing it.
		Messages.SetAll(new Hashtable { { "t3.lap", "Lap {0}" } });
		Assert.Equal("Score 5 of 10", Messages.Get("t3.score", 5, 10));
		Assert.Equal("Lap 2", Messages.Get("t3.lap", 2));
		Assert.Equal("(?t3.none?)", Messages.Get("t3.none"));
		// An unknown key returns its name, plus any arguments as a quoted list, wrapped in "(?"
		// and "?)".
		Assert.Equal("(?t3.none [\"5\",\"x\"]?)", Messages.Get("t3.none", 5, "x"));
		// Setting a key that already exists throws and keeps the earlier text.
		Assert.Throws<ArgumentException>(() => Messages.SetAll(new Hashtable { { "t3.lap", "again" } }));
		Assert.Equal("Lap 2", Messages.Get("t3.lap", 2));
	}

	[Fact]
	public void Messages_ShowMessageReplacesTheLastAndFadesInHoldsAndOut()
	{
		TestScene.Fresh();
		GuiItem g = Item("msg", 512, 384, TextAnchor.MiddleCenter);
		g.gameObject.AddComponent<Messages>();
		Engine.Step();
		// A short message is shown and has run out well before the next one replaces it.
		Messages.ShowMessage("first", 0.2f);
		Engine.Run(0.5f);
		Messages.ShowMessage("hello", 1);
		Assert.Equal("hello", g.text);
		// The timings imply a 0.5 s fade in, a 1 s hold and a 0.5 s fade out. At 0.25 s the alpha
		// is about 0.5, at 1.75 s it is again about 0.5, and by 2.25 s the text is cleared.
		Engine.Run(0.25f);
		Assert.Equal(0.5f, Alpha(g), 1);
		Engine.Run(0.75f);
		Assert.Equal("hello", g.text);
		Assert.True(Alpha(g) > 0.9f);
		Engine.Run(0.75f);
		Assert.Equal(0.5f, Alpha(g), 1);
		Engine.Run(0.5f);
		Assert.Equal("", g.text);
	}

	[Fact]
	public void GameMessage_FadesInRealTimeAndHoldsWhilePaused()
	{
		TestScene.Fresh();
		GuiItem g = Item("GameMessage", 512, 384, TextAnchor.MiddleCenter);
		g.gameObject.AddComponent<GameMessage>();
		Engine.Step();
		// With time stopped, the message still fades in, moves to the given height of 200, and
		// stays on screen.
		Time.timeScale = 0;
		GameMessage.Show("PAUSED", 0.5f, 200);
		Assert.Equal(200, g.transform.position.y);
		Engine.Run(0.25f);
		Assert.Equal(0.5f, Alpha(g), 1);
		Engine.Run(2);
		Assert.Equal("PAUSED", g.text);
		Assert.True(Alpha(g) > 0.9f);
		Time.timeScale = 1;
		// Once time runs again, the 0.5 s hold and the fade out finish within 1.2 s.
		Engine.Run(1.2f);
		Assert.Equal("", g.text);
	}

	static void MakeXInput()
	{
		// Clears touches and the mouse button first, so no touch is carried over into the new
		// XInput.
		Input.SetTouches();
		Input.SetMouseButton(0, false);
		Engine.Build(() => new GameObject("XInput").AddComponent<XInput>().axisControlMode = XInput.AxisControlMode.DragAxes);
		Engine.Step();
	}

	static TouchPhase Phase() { return XInput.touches[0].phase; }

	[Fact]
	public void XInput_MouseIsOneTouchWithItsPhasesAndDragAxes()
	{
		TestScene.Fresh();
		MakeXInput();
		Input.SetMouse(new Vector2(100, 100));
		Input.SetMouseButton(0, true);
		Engine.Step();
		Assert.Equal(TouchPhase.Began, Phase());
		Engine.Step();
		Assert.Equal(TouchPhase.Stationary, Phase());
		// The touch moves 20 px right and 5 px down. In drag mode this gives axes of 2 and -0.5, a
		// tenth of the pixel movement.
		Input.SetMouse(new Vector2(120, 95));
		Engine.Step();
		Assert.Equal(TouchPhase.Moved, Phase());
		Assert.Equal(2f, XInput.GetAxis("Horizontal"), 3);
		Assert.Equal(-0.5f, XInput.GetAxis("Vertical"), 3);
		Input.SetMouseButton(0, false);
		Engine.Step();
		// The release frame still reports the touch, as Ended. It is gone on the following frame,
		// and the axis drops to 0.
		Assert.Equal(1, XInput.touchCount);
		Assert.Equal(TouchPhase.Ended, Phase());
		Engine.Step();
		Assert.Equal(0, XInput.touchCount);
		Assert.Equal(0f, XInput.GetAxis("Horizontal"));
	}

	/// <summary>
	/// Holds the button for the given number of frames, moves dx on the last held frame, releases,
	/// then steps twice so the release is handled.
	/// </summary>
	static void Press(float x, float y, int frames, float dx)
	{
		Input.SetMouse(new Vector2(x, y));
		Input.SetMouseButton(0, true);
		for (int i = 0; i < frames; i++) Engine.Step();
		Input.SetMouse(new Vector2(x + dx, y));
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
		Engine.Step();
	}

	[Fact]
	public void XInput_QuickStillTouchTapsTheColliderUnderIt()
	{
		TestScene.Fresh();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
		// The cube sits 10 m ahead of a camera at the origin, under the screen centre 512,384.
		box.transform.position = new Vector3(0, 0, 10);
		Recv got = box.AddComponent<Recv>();
		MakeXInput();
		Press(512, 384, 1, 0);
		// A one-frame, unmoved press on the cube sends Tap to it.
		Assert.Equal(new[] { "tap" }, got.got);
		// A press off the cube, a 50-frame hold, and a press that moves 30 px send no further
		// taps.
		Press(20, 20, 1, 0);
		Press(512, 384, 50, 0);
		Press(512, 384, 1, 30);
		Assert.Single(got.got);
	}
}
