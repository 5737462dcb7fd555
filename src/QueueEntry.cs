/*
 * Describes one queued load: a non-empty URL makes Start issue a WWW request and hand it to
 * Loader's WaitForLoad coroutine, while an empty URL makes a meta entry that waits on the items
 * queued before it was built.
 */
using System.Collections.Generic;

using UnityEngine;

public class QueueEntry {
	public enum Status { NotStarted, InProgress, Finished };

	public Status status;
	public string name;
	public string url;
	public WWW www;
	public WWWForm form;
	public Events eventKey;
	public List<QueueEntry> previousItems;


	public QueueEntry(string name, Events e)
		: this(name, null, string.Empty, e)
	{
	}

	public QueueEntry(string name, string url, Events e)
		: this(name, null, url, e)
	{
	}

	public QueueEntry(string name, WWWForm form, string url, Events e) {
		this.name = name;

		// The snapshot is taken here at construction, so only entries already in Loader.queue at
		// this moment are waited on; later additions are not.
		if (url==string.Empty)
		{
			previousItems = new List<QueueEntry>();
			foreach (var item in Loader.queue)
				previousItems.Add(item);
			this.url = string.Empty;
		} else
			this.url = Loader.WWWPathSub(url);

		this.form = form;
		status = Status.NotStarted;
		eventKey = e;
	}

	public void Start() {
		if (this.url==string.Empty)
		{
			DebugX.Log("starting meta: '" + name + "' url: '" + url + "'");
			status = Status.InProgress;
			Loader.instance.StartCoroutine(Loader.WaitForPreviousItems(this));
		} else {
			DebugX.Log("starting real: '" + name + "' url: '" + url + "'");
			if (form == null) {
				this.www = new WWW(url);
			} else {
				this.www = new WWW(url, form);
			}
			status = Status.InProgress;
			Loader.instance.StartCoroutine(Loader.instance.WaitForLoad(this));
		}
	}
}
