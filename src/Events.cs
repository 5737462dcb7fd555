/// <summary>
/// Events. The keys of events sent to event listeners.
/// </summary>
public enum Events {
	/// <summary>
	/// Null is the only event key defined.
	/// </summary>
	Null
}
