/// <summary>
/// Bitstring.
/// </summary>
struct BitString {
	/// <summary>
	/// A bit length paired with a value.
	/// </summary>
	public int len;
	public int val;
}
