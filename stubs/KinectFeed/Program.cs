// Stand-in for the depth-camera skeleton server: streams one standing figure, posed from the command line, as NUL-delimited JSON frames.
// Usage: dotnet run --project stubs/KinectFeed -- [--lean DEG] [--left-hand M] [--right-hand M] [--reach M] [--left-reach M]
//        [--right-reach M] [--height M] [--port N]
// --lean: sideways lean of the upper body about the hips, degrees, positive toward the figure's own left (default 0).
// --left-hand/--right-hand: the hand's height above its shoulder, metres (default -0.3). --reach: both hands' distance in front
// of their shoulders, metres (default 0.4); --left-reach/--right-reach set one hand. --height: head joint above the floor (1.6).
// Positions are in metres as the device gives them: x to the figure's right, y up (sensor 0.8 m above the floor), z away from
// the sensor (figure at 2.5 m, facing it). Listens on 127.0.0.1:11000 (or --port) and sends about 30 frames a second to each client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

Dictionary<string, double> opt = new Dictionary<string, double> {
	{ "lean", 0 }, { "left-hand", -0.3 }, { "right-hand", -0.3 }, { "reach", 0.4 },
	{ "left-reach", double.NaN }, { "right-reach", double.NaN }, { "height", 1.6 }, { "port", 11000 } };
for (int i = 0; i < args.Length; i += 2)
{
	string key = args[i].TrimStart('-');
	if (!args[i].StartsWith("--") || !opt.ContainsKey(key) || i + 1 >= args.Length
		|| !double.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
	{
		Console.WriteLine("usage: KinectFeed [--lean DEG] [--left-hand M] [--right-hand M] [--reach M] [--left-reach M] [--right-reach M] [--height M] [--port N]");
		Console.WriteLine("Serves one standing figure on 127.0.0.1:PORT (11000) as ~30 NUL-delimited JSON skeleton frames a second.");
		Console.WriteLine("lean: degrees toward the figure's left; hands: metres above the shoulder; reach: metres in front of it.");
		return args[i] == "--help" || args[i] == "-h" ? 0 : 1;
	}
	opt[key] = value;
}
if (double.IsNaN(opt["left-reach"])) opt["left-reach"] = opt["reach"];
if (double.IsNaN(opt["right-reach"])) opt["right-reach"] = opt["reach"];

string frame = Frame(opt);
TcpListener listener = new TcpListener(IPAddress.Loopback, (int)opt["port"]);
listener.Start();
Console.WriteLine("Skeleton feed on 127.0.0.1:" + opt["port"] + ", " + frame.Length + "-byte frames");
while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	new Thread(() => Serve(client, frame)) { IsBackground = true }.Start();
}

static void Serve(TcpClient client, string frame)
{
	string who = client.Client.RemoteEndPoint.ToString();
	Console.WriteLine("client connected: " + who);
	byte[] bytes = Encoding.UTF8.GetBytes(frame + "\0");
	try
	{
		using NetworkStream stream = client.GetStream();
		while (true)
		{
			stream.Write(bytes, 0, bytes.Length);
			Thread.Sleep(33);
		}
	}
	catch (Exception) { }
	client.Close();
	Console.WriteLine("client disconnected: " + who);
}

// One frame: the joints in JointID order (0..19), enums as numbers, as the game's parser reads them.
static string Frame(Dictionary<string, double> o)
{
	double h = o["height"], a = o["lean"] * Math.PI / 180, floor = -0.8, z = 2.5;
	double[][] p = new double[20][];
	// Legs and hips: HipCenter 0, HipLeft 12, KneeLeft 13, AnkleLeft 14, FootLeft 15, right side 16..19 (left is -x).
	p[0] = new[] { 0, 0.58 * h, z };
	for (int s = 0; s < 2; s++)
	{
		double x = (s == 0 ? -0.06 : 0.06) * h;
		int j = s == 0 ? 12 : 16;
		p[j] = new[] { x, 0.56 * h, z }; p[j + 1] = new[] { x, 0.31 * h, z };
		p[j + 2] = new[] { x, 0.05 * h, z }; p[j + 3] = new[] { x, 0.02 * h, z - 0.06 * h };
	}
	// Upper body, upright, then leaned about HipCenter: Spine 1, ShoulderCenters 2, Head 3, ShoulderLeft 4, ShoulderRight 8.
	p[1] = new[] { 0, 0.66 * h, z }; p[2] = new[] { 0, 0.88 * h, z }; p[3] = new[] { 0, h, z };
	p[4] = new[] { -0.11 * h, 0.86 * h, z }; p[8] = new[] { 0.11 * h, 0.86 * h, z };
	foreach (int j in new[] { 1, 2, 3, 4, 8 })
	{
		double dx = p[j][0], dy = p[j][1] - p[0][1];
		p[j][0] = dx * Math.Cos(a) - dy * Math.Sin(a);
		p[j][1] = p[0][1] + dx * Math.Sin(a) + dy * Math.Cos(a);
	}
	// Arms: hand set from its shoulder; elbow and wrist on the line between (ElbowLeft 5, WristLeft 6, HandLeft 7; right 9..11).
	foreach (int j in new[] { 4, 8 })
	{
		string side = j == 4 ? "left" : "right";
		double[] sh = p[j], hand = { sh[0], sh[1] + o[side + "-hand"], sh[2] - o[side + "-reach"] };
		for (int k = 1; k <= 3; k++)
		{
			double f = k == 1 ? 0.5 : k == 2 ? 0.9 : 1;
			p[j + k] = new[] { sh[0] + (hand[0] - sh[0]) * f, sh[1] + (hand[1] - sh[1]) * f, sh[2] + (hand[2] - sh[2]) * f };
		}
	}
	StringBuilder b = new StringBuilder("{\"TrackingState\":2,\"TrackingID\":1,\"EnrollmentIndex\":0,\"UserIndex\":1,\"Position\":");
	b.Append(Pos(p[0])).Append(",\"Joints\":[");
	for (int j = 0; j < 20; j++)
		b.Append(j > 0 ? "," : "").Append("{\"ID\":").Append(j).Append(",\"Position\":").Append(Pos(p[j])).Append(",\"TrackingState\":2}");
	return b.Append("]}").ToString();

	string Pos(double[] v) => string.Format(CultureInfo.InvariantCulture, "{{\"X\":{0:0.####},\"Y\":{1:0.####},\"Z\":{2:0.####},\"W\":1}}",
		v[0], v[1] + floor, v[2]);
}
