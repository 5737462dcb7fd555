/// <summary>
/// This is an interface for event listeners.
/// </summary>
public interface IEventListener {
	/// <summary>
	/// Called with the event key and any extra data, which may be null.
	/// </summary>
	void Event(Events eventKey, object data);
}
