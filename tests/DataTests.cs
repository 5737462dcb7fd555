// In-process tests of the data helpers: json, Safe, SpatialGrid, MultiArray, ProjectMetadata, the hit sorter, the download queue, SmoothRandom.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void Json_DecodesValuesEscapesAndNumbers_AndEncodesBack()
	{
		var o = (Hashtable)json.JParser.decode(" {\"a\" : [true, false, null, {}, []], \"s\":\"q\\\"b\\\\s\\/n\\nt\\tu\\u0041\\uD83D\\uDE00\", \"n\":[0, -12, 1.5, -0.5e2, 2E+2, 3e-1]} ");
		// The empty {} and [] are replaced by their counts, so the list compares by value.
		Assert.Equal(new object[] { true, false, null, 0, 0 }, ((ArrayList)o["a"]).Cast<object>().Select(v => v is ICollection c ? c.Count : v));
		Assert.Equal("q\"b\\s/n\nt\tuA\U0001F600", o["s"]);
		// Every number decodes as float, integers included: -0.5e2 gives -50, 2E+2 gives 200 and
		// 3e-1 gives 0.3.
		Assert.Equal(new object[] { 0f, -12f, 1.5f, -50f, 200f, 0.3f }, ((ArrayList)o["n"]).ToArray());
		var src = new Hashtable { { "s", "a\"b\\\n\u00e9" }, { "l", new ArrayList { 2.5f, 3, true, null } }, { "h", new Hashtable { { "k\"\\\n", 4 } } } };
		var back = (Hashtable)json.JParser.decode(json.JParser.encode(src));
		Assert.Equal(src["s"], back["s"]);
		// The int 3 comes back as 3f, because decoding always yields floats.
		Assert.Equal(new object[] { 2.5f, 3f, true, null }, ((ArrayList)back["l"]).ToArray());
		Assert.Equal(4f, ((Hashtable)back["h"])["k\"\\\n"]);
	}

	[Fact]
	public void Json_EachMalformedInputNamesItsError()
	{
		var cases = new Dictionary<string, string>
		{
			{ "trux", "Expecting 'true'" }, { "fals3", "Expecting 'false'" }, { "nuLL", "Expecting 'null'" }, { "@", "Unexpected character @" },
			{ "[1 2]", "Expecting ] or ," }, { "-x", "Number must start with a digit" }, { "01", "A digit cannot immediately follow 0" },
			{ "1.x", "A digit must immediately follow the decimal point" }, { "1ex", "Scientific notation number needs exponent value" },
			{ "{1:2}", "Expecting key" }, { "{\"a\":1 \"b\":2}", "Expecting } or ," }, { "\"abc", "String termination error" },
			{ "[", "Unexpected end" }, { "[1,", "Unexpected end" },
		};
		foreach (var c in cases)
			Assert.Contains(c.Value, Assert.Throws<Exception>(() => json.JParser.decode(c.Key)).Message);
		// Encoding a bare string throws. So does a list holding a double (1.0), though the float
		// 2.5f encodes.
		Assert.Contains("first element", Assert.Throws<Exception>(() => json.JParser.encode("x")).Message);
		Assert.Contains("Unknown object type", Assert.Throws<Exception>(() => json.JParser.encode(new ArrayList { 1.0 })).Message);
	}

	/// <summary>
	/// Reflection reads the private static "ints" map, so the test can see and alter the stored
	/// long arrays directly.
	/// </summary>
	static Dictionary<string, long[]> SafeStore()
	{
		return (Dictionary<string, long[]>)typeof(Safe).GetField("ints", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void Safe_RoundTripsIncrementsAndDetectsTampering()
	{
		TestScene.Fresh();
		// detect is cleared first, so it ending true proves that the tampering set it.
		Safe.detect = false;
		Safe.Set("t3.cash", 1234);
		Safe.Set("t3.debt", -7);
		Assert.Equal(1234, Safe.Get("t3.cash"));
		Assert.Equal(-7, Safe.Get("t3.debt"));
		Assert.Equal(1235, Safe.Inc("t3.cash"));
		Assert.Equal(1245, Safe.Inc("t3.cash", 10));
		for (int i = 0; i < 20; i++)
		{
			Safe.SetBool("t3.on", i % 2 == 0);
			Assert.Equal(i % 2 == 0, Safe.GetBool("t3.on"));
		}
		long[] before = SafeStore()["t3.cash"];
		// After 9 s the stored array has been replaced by a new one, yet Get still gives 1245.
		Engine.Run(9);
		Assert.NotSame(before, SafeStore()["t3.cash"]);
		Assert.Equal(1245, Safe.Get("t3.cash"));
		Assert.False(Safe.detect);
		// Subtracting 3 from the first stored long makes Get return 1246, not 1242, so the value
		// is not stored plainly. The change also sets detect.
		SafeStore()["t3.cash"][0] -= 3;
		Assert.Equal(1246, Safe.Get("t3.cash"));
		Assert.True(Safe.detect);
	}

	[Fact]
	public void SpatialGrid_FindsNearestInItsCellThenInNearerCells()
	{
		TestScene.Fresh();
		// A grid with no items returns null.
		var empty = new SpatialGrid<string>(new Bounds(Vector3.zero, new Vector3(10, 10, 10)), 5);
		Assert.Null(empty.FindNearestItem(Vector3.one));
		// Bounds centred at x 100 and 40 wide span x 80 to 120, in 10 m cells. Get at 115 returns
		// only the 110–120 cell, which holds c at 114.
		var away = new SpatialGrid<string>(new Bounds(new Vector3(100, 0, 0), new Vector3(40, 10, 10)), 10);
		away.Add("a", new Vector3(82, 0, 0));
		away.Add("c", new Vector3(114, 1, 1));
		Assert.Equal(new[] { "c" }, away.Get(new Vector3(115, 0, 0)).Keys);
		Transform parent = new GameObject("Track").transform;
		parent.position = new Vector3(100, 0, 0);
		// The same bounds around the origin, placed under a parent at x 100, give the same world
		// cells as the grid away.
		var g = new SpatialGrid<string>(new Bounds(Vector3.zero, new Vector3(40, 10, 10)), 10, parent);
		g.Add("a", new Vector3(82, 0, 0));
		g.Add("b", new Vector3(88, 0, 0));
		g.Add("c", new Vector3(114, 1, 1));
		Assert.Equal("a", g.FindNearestItem(new Vector3(84, 0, 0)));
		Assert.Equal("b", g.FindNearestItem(new Vector3(86, 0, 0)));
		// 98 falls in the empty 90–100 cell. b at 88 (10 m away) beats c at 114 (about 16 m).
		Assert.Equal("b", g.FindNearestItem(new Vector3(98, 0, 0)));
		// 103 falls in the empty 100–110 cell. c at 114 (about 11 m away) beats b at 88 (15 m).
		Assert.Equal("c", g.FindNearestItem(new Vector3(103, 0, 0)));
	}

	[Fact]
	public void MultiArray_FirstCoordinateRunsFastest()
	{
		// The length is 3×4×2 = 24, and each stored value spells its own x, y, z as x*100 + y*10 +
		// z.
		var m = new MultiArray<int>(3, 4, 2);
		Assert.Equal(24, m.linearLength);
		for (int z = 0; z < 2; z++)
			for (int y = 0; y < 4; y++)
				for (int x = 0; x < 3; x++)
				{
					m.Set(x * 100 + y * 10 + z, x, y, z);
					Assert.Equal(new[] { x, y, z }, m.ComputeCoords(m.ComputePos(new[] { x, y, z })));
				}
		Assert.Equal(211, m.Get(2, 1, 1));
		// The linear index is x + y*3 + z*12, so (2,1,1) maps to 17, which holds 211.
		Assert.Equal(211, m.Get(2 + 1 * 3 + 1 * 12));
		Assert.Equal("[MultiArray System.Int32 3x4x2]", m.ToString());
	}

	[Fact]
	public void ProjectMetadata_ReadsTheDesignSizeFromResources()
	{
		// Clearing forces the values to be read again from the resource file.
		ProjectMetadata.Clear();
		Assert.Equal(1024f, ProjectMetadata.Get("DefaultWidth"));
		Assert.Equal(768f, ProjectMetadata.Get("DefaultHeight"));
		Assert.Null(ProjectMetadata.Get("t3.none"));
	}

	[Fact]
	public void RaycastHitDistanceComparer_SortsNearestOrFarthestFirst()
	{
		var hits = new List<RaycastHit>();
		foreach (float d in new[] { 3f, 1f, 2f, 2f }) hits.Add(new RaycastHit { distance = d });
		// The default comparer sorts nearest first; passing false sorts farthest first. Equal
		// distances sit side by side.
		hits.Sort(new RaycastHitDistanceComparer());
		Assert.Equal(new[] { 1f, 2f, 2f, 3f }, hits.Select(h => h.distance));
		hits.Sort(new RaycastHitDistanceComparer(false));
		Assert.Equal(new[] { 3f, 2f, 2f, 1f }, hits.Select(h => h.distance));
	}

	/// <summary>
	/// Each entry is added to the shared queue and then started.
	/// </summary>
	static QueueEntry Queue(QueueEntry e)
	{
		Loader.queue.Add(e);
		e.Start();
		return e;
	}

	/// <summary>
	/// Up to 600 steps with 5 ms sleeps give the worker-thread downloads a few seconds of wall
	/// time.
	/// </summary>
	static void StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(5);
		}
	}

	[Fact]
	public void Loader_RunsFilesThenTheMetaEntryAfterThem()
	{
		TestScene.Fresh();
		Loader.queue.Clear();
		new GameObject("Loader").AddComponent<Loader>();
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "second file");
		// An http URL passes through unchanged.
		Assert.Equal("http://host/x?y", Loader.WWWPathSub("http://host/x?y"));
		QueueEntry a = Queue(new QueueEntry("a", "Resources/ProjectMetadata.json", Events.Null));
		QueueEntry b = Queue(new QueueEntry("b", file, Events.Null));
		// An entry without a URL waits on the entries queued before it: a and b, but not missing,
		// which comes later.
		QueueEntry meta = Queue(new QueueEntry("meta", Events.Null));
		QueueEntry missing = Queue(new QueueEntry("missing", file + ".none", Events.Null));
		Assert.Equal("file://" + Application.dataPath + "/Resources/ProjectMetadata.json", a.url);
		Assert.Equal(new[] { a, b }, meta.previousItems);
		StepUntil(() =>
		{
			// This is checked on every step: meta may only be Finished once a and b both are.
			Assert.True(meta.status != QueueEntry.Status.Finished || (a.status == QueueEntry.Status.Finished && b.status == QueueEntry.Status.Finished));
			return meta.status == QueueEntry.Status.Finished && missing.status == QueueEntry.Status.Finished;
		});
		Assert.Equal(QueueEntry.Status.Finished, meta.status);
		Assert.Contains("DefaultWidth", a.www.text);
		Assert.Equal("second file", b.www.text);
		Assert.Null(b.www.error);
		// A missing file still finishes, but with an error set.
		Assert.NotNull(missing.www.error);
	}

	[Fact]
	public void Loader_PostsAnEntrysForm()
	{
		TestScene.Fresh();
		new GameObject("Loader").AddComponent<Loader>();
		// Binding to port 0 picks a free port. The probe is then closed so that HttpListener can
		// take the port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using (var http = new HttpListener())
		{
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			Task serve = Task.Run(() =>
			{
				HttpListenerContext c = http.GetContext();
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				// The server waits 200 ms before replying, so the entry stays unfinished across
				// several steps.
				System.Threading.Thread.Sleep(200);
				byte[] reply = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + body);
				c.Response.OutputStream.Write(reply, 0, reply.Length);
				c.Response.Close();
			});
			var form = new WWWForm();
			form.AddField("name", "quad bike");
			form.AddField("lap", "3");
			QueueEntry e = Queue(new QueueEntry("post", form, "http://127.0.0.1:" + port + "/score", Events.Null));
			StepUntil(() => e.status == QueueEntry.Status.Finished);
			// The reply echoes the method and body: a form makes the request a POST, and the space
			// is escaped as %20.
			Assert.Equal("POST name=quad%20bike&lap=3", e.www.text);
			serve.Wait(1000);
		}
	}

	[Fact]
	public void SmoothRandom_ChangesSmoothlyWithTime()
	{
		TestScene.Fresh();
		var v = new List<Vector3>();
		var f = new List<float>();
		for (int i = 0; i < 300; i++)
		{
			Engine.Step();
			// Two reads in the same frame match, so the value depends only on time and the given
			// speed.
			Assert.Equal(SmoothRandom.GetVector3(50), SmoothRandom.GetVector3(50));
			v.Add(SmoothRandom.GetVector3(50));
			f.Add(SmoothRandom.Get(1000));
		}
		// The multifractal drops its finest octaves where their weight runs out, a rare small jump; elsewhere the steps are small.
		Assert.True(Enumerable.Range(1, v.Count - 1).Count(i => (v[i] - v[i - 1]).magnitude > 0.05f) <= 6);
		// At most two jumps larger than 0.05 may occur across the 300 frames.
		Assert.True(Enumerable.Range(1, f.Count - 1).Count(i => Math.Abs(f[i] - f[i - 1]) > 0.05f) <= 2);
		Assert.True(v.Max(x => x.x) - v.Min(x => x.x) > 0.05f);
		Assert.True(f.Max() - f.Min() > 0.01f);
		// The x and y components differ, so each axis follows its own noise.
		Assert.NotEqual(v[150].x, v[150].y);
	}
}
