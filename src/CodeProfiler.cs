using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Adds up the time spent between Begin and End of each named section, over all frames.
/// </summary>
public class CodeProfiler {
	public static Dictionary<string, Stopwatch> sections = new Dictionary<string, Stopwatch>();

	public static void Begin(string name) {
		Stopwatch s;
		if (!sections.TryGetValue(name, out s))
			sections[name] = s = new Stopwatch();
		s.Start();
	}

	public static void End(string name) {
		sections[name].Stop();
	}
}
