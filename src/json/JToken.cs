namespace json {
	/// <summary>
	/// Token kinds as distinct powers of two. The parser only compares them for equality.
	/// </summary>
	public class JToken {
		public const int TOKEN_COLON = 32;
		public const int TOKEN_COMMA = 64;
		public const int TOKEN_CURLY_CLOSE = 4;
		public const int TOKEN_CURLY_OPEN = 2;
		public const int TOKEN_FALSE = 1024;
		public const int TOKEN_NONE = 1;
		public const int TOKEN_NULL = 2048;
		public const int TOKEN_NUMBER = 256;
		public const int TOKEN_SQUARE_CLOSE = 16;
		public const int TOKEN_SQUARE_OPEN = 8;
		public const int TOKEN_STRING = 128;
		public const int TOKEN_TRUE = 512;
		
		public JToken() {
		}
	}
}
