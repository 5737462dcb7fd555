using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the download queue's entries; see QueueEntry.
/// </summary>
public class Loader : MonoBehaviour {
	public static List<QueueEntry> queue = new List<QueueEntry>();
	public static Loader instance;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// A relative path becomes a file address under the data folder (a rooted path stays where it
	/// is, as Combine keeps it); a full address is left as it is.
	/// </summary>
	public static string WWWPathSub(string url) {
		if (url.Contains("://"))
			return url;
		return "file://" + System.IO.Path.Combine(Application.dataPath, url);
	}

	public IEnumerator WaitForLoad(QueueEntry entry) {
		yield return entry.www;
		entry.status = QueueEntry.Status.Finished;
	}

	/// <summary>
	/// Finishes the meta entry once every entry queued before it has finished.
	/// </summary>
	public static IEnumerator WaitForPreviousItems(QueueEntry entry) {
		while (entry.previousItems.Exists(e => e.status != QueueEntry.Status.Finished))
			yield return null;
		entry.status = QueueEntry.Status.Finished;
	}
}
