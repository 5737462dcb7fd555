/*
 * A recursive-descent JSON reader over a string. The cursor is ch, the current one-character
 * string, with jIndex pointing one past it; nextChar advances both. nextToken classifies ch into
 * tok and consumes punctuation and literals, but leaves strings and numbers for parseString and
 * parseNumber. parseValue dispatches on tok, and array and object parsing alternate nextToken with
 * parseValue. Each parse method therefore expects tok to be set already and leaves ch just past
 * what it read. Numbers come back as float, objects as Hashtable and arrays as ArrayList.
 */
using System;
using System.Collections;
using System.Globalization;

namespace json {
	public class JTokenizer {
		private int jIndex = 0;


		private string ch = string.Empty;
		private string jString = string.Empty;
		private int tok = JToken.TOKEN_NONE;

		public JTokenizer(string jsonString) {
			jString = jsonString;
			// Loads the first character, so jIndex starts at 1.
			nextChar();
		}

		private bool hasEscapes(string source) {
			return (source.IndexOf("\\") > -1);
		}

		private bool isDigit() {
			// Convert.ToChar needs exactly one character, so ch must not be empty here.
			char c = Convert.ToChar(ch);
			return c >= '0' && c <= '9';
		}

		private bool nextChar() {
			try {
				// Past the end, Substring throws; the exception is swallowed and false is
				// returned, so ch keeps its last character although jIndex has still moved on.
				this.ch = this.jString.Substring(jIndex++, 1);
				return true;
			} catch (ArgumentOutOfRangeException err) {
				err.Source = "JSON";
				return false;
			}
		}

		// lexer
		public int nextToken() {
			skipWhiteSpace();
			// Only punctuation and literals are consumed here; the opening quote or the first
			// character of a number stays in ch.
			switch (ch) {
				case "{":
					nextChar();
					return tok = JToken.TOKEN_CURLY_OPEN;
				case "}":
					nextChar();
					return tok = JToken.TOKEN_CURLY_CLOSE;
				case "[":
					// After [ or , more input must follow, so failing to advance is reported as an
					// error.
					if (!nextChar()) {
						throw JError.createError(jString, jIndex, "Unexpected end of input");
					}
					return tok = JToken.TOKEN_SQUARE_OPEN;
				case "]":
					nextChar();
					return tok = JToken.TOKEN_SQUARE_CLOSE;
				case ",":
					if (!nextChar()) {
						throw JError.createError(jString, jIndex, "Unexpected end of input");
					}
					return tok = JToken.TOKEN_COMMA;
				case "\"":
					// ch is the quote and jIndex points at the string's first character, which
					// parseString relies on.
					return tok = JToken.TOKEN_STRING;
				case ":":
					nextChar();
					return tok = JToken.TOKEN_COLON;
				case "t":
					// Reads the three characters after t directly through jIndex, and then
					// nextChar loads the character after the literal.
					string ts = jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1);
					if (ts != "rue") {
						throw JError.createError(jString, jIndex, "Expecting 'true' but found t" + ts);
					} else {
						nextChar();
						return tok = JToken.TOKEN_TRUE;
					}
				case "f":
					string fs = jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1);
					if (fs != "alse") {
						throw JError.createError(jString, jIndex, "Expecting 'false' but found f" + fs);
					} else {
						nextChar();
						return tok = JToken.TOKEN_FALSE;
					}
				case "n":
					string ns = jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1) + jString.Substring(jIndex++, 1);
					if (ns != "ull") {
						throw JError.createError(jString, jIndex, "Expecting 'null' but found n" + ns);
					} else {
						nextChar();
						return tok = JToken.TOKEN_NULL;
					}
			}

			// A minus sign or a digit starts a number, which parseNumber then reads from ch.
			if (this.isDigit() || (ch == "-")) {
				return tok = JToken.TOKEN_NUMBER;
			} else {
				throw JError.createError(jString, jIndex, "Unexpected character " + ch + " encountered");
			}
		}


		private ArrayList parseArray() {
			ArrayList arr = new ArrayList();
			nextToken();
			if (tok == JToken.TOKEN_SQUARE_CLOSE) {
				return arr;
			} else {
				while (true) {
					arr.Add(parseValue());
					nextToken();
					if (tok == JToken.TOKEN_SQUARE_CLOSE) {
						break;
					}
					// Anything other than ] or , after an element throws; after a comma, nextToken
					// loads the next element's first token.
					if (tok != JToken.TOKEN_COMMA) {
						throw JError.createError(jString, jIndex, "Expecting ] or , but found " + ch);
					}
					nextToken();
				}
			}
			return arr;
		}

		private float parseNumber() {
			// Collects the number's text while checking the JSON grammar, so -0.5e+2 collects
			// -0.5e+2 and parses to -50.
			string numberString = string.Empty;
			if (ch == "-") {
				numberString += "-";
				nextChar();
			}
			
			if (!this.isDigit()) {
				throw JError.createError(jString, jIndex, "Number must start with a digit");
			}
			
			// A leading 0 can't be followed by another digit, so 012 is rejected.
			if (ch == "0") {
				numberString += ch;
				nextChar();
				if (this.isDigit()) {
					throw JError.createError(jString, jIndex, "A digit cannot immediately follow 0");
				}
			} else {
				while (this.isDigit()) {
					numberString += ch;
					
					// At the end of input nextChar leaves ch on the last digit, so the loop has to
					// stop explicitly.
					if (!nextChar()) {
						break;
					}
				}
			}
			
			if (ch == ".") {
				numberString += ".";
				nextChar();
				if (!this.isDigit()) {
					throw JError.createError(jString, jIndex, "A digit must immediately follow the decimal point");
				}
				
				while (this.isDigit()) {
					numberString += ch;
					if (!nextChar()) {
						break;
					}
				}
			}
			
			if ((ch == "e") || (ch == "E")) {
				numberString += "e";
				nextChar();
				
				if ((ch == "+") || (ch == "-")) {
					numberString += ch;
					nextChar();
				}
				
				if (!this.isDigit()) {
					throw JError.createError(jString, jIndex, "Scientific notation number needs exponent value");
				}
				
				while (this.isDigit()) {
					numberString += ch;
					if (!nextChar()) {
						break;
					}
				}
			}

			// The result is a float, so large integers lose precision, for example 16777217 comes
			// back as 16777216.
			float number = float.Parse(numberString, CultureInfo.InvariantCulture);
			if(number == float.NaN) {
				throw JError.createError(jString, jIndex, "Invalid number");
			}
			return number;
		}


		private Hashtable parseObject() {
			Hashtable obj = new Hashtable();
			nextToken();
			if (tok == JToken.TOKEN_CURLY_CLOSE) {
				return obj;
			} else {
				string key;
				while (true) {
					// Repeats while the token after a key is another string, keeping the last one;
					// any token there other than a string or a colon throws.
					do {
						if (tok != JToken.TOKEN_STRING) {
							throw JError.createError(jString, jIndex, "Expecting key, value or : but found " + ch);
						}
						
						key = parseString();
						nextToken();
					} while (tok != JToken.TOKEN_COLON);
					
					nextToken();
					// With duplicate keys, the later value overwrites the earlier one.
					obj[key] = parseValue();
					nextToken();
					if (tok == JToken.TOKEN_CURLY_CLOSE) {
						break;
					}
					if (tok != JToken.TOKEN_COMMA) {
						throw JError.createError(jString, jIndex, "Expecting } or , but found " + ch);
					}
					nextToken();
				}
				return obj;
			}
		}


		private string parseString() {
			string str;
			int targetCharIndex = jIndex;
			int escapeCharCount;
			
			while (true) {
				while (true) {
					// A quote ends the string only after an even number of backslashes, so \" is
					// skipped but \\" ends it.
					targetCharIndex = jString.IndexOf("\"", targetCharIndex);
					if (targetCharIndex >= 0) {
						escapeCharCount = 0;
						
						for (int testIndex = targetCharIndex - 1; jString.Substring(testIndex, 1) == "\\"; testIndex--) {
							escapeCharCount++;
						}
						
						if ((escapeCharCount & 1) == 0) {
							break;
						}
						targetCharIndex++;
					} else {
						throw JError.createError(jString, jIndex, "String termination error");
					}
				}
				
				// This is the raw text between the quotes, and unescaping runs only if it holds a
				// backslash.
				str = jString.Substring(jIndex, targetCharIndex - jIndex);
				if (this.hasEscapes(str)) {
					str = this.unescapeString(str);
				}
				
				// Moves past the closing quote and loads the next character into ch.
				jIndex = targetCharIndex + 1;
				nextChar();
				return (str);
			}
		}

		// check to make sure this object is JSON compatible
		public object parseValue() {
			// Tokens that can't start a value, such as a stray ] or :, yield null rather than an
			// error.
			switch(tok) {
				case JToken.TOKEN_CURLY_OPEN:
					return parseObject();
				
				case JToken.TOKEN_SQUARE_OPEN:
					return parseArray();
					
				case JToken.TOKEN_STRING:
					return parseString();
					
				case JToken.TOKEN_NUMBER:
					return parseNumber();
					
				case JToken.TOKEN_TRUE:
					return true;
					
				case JToken.TOKEN_FALSE:
					return false;
					
				case JToken.TOKEN_NULL:
					return null;

				default:
					return null;
			}
		}


		private void skipWhiteSpace() {
			switch (ch) {
			case " ":
			case "\n":
			case "\r":
			case "\t":
				// ch is already whitespace, so this skips any further whitespace from jIndex, and
				// then nextChar loads the first other character.
				while (" \t\n\r".IndexOf(jString.Substring(jIndex, 1)[0]) > -1) {
					jIndex++;
				}
				nextChar();
				break;
			}
		}


		private string unescapeString(string source) {
			string str = string.Empty;
			int startIndex = 0;
			int strLength = source.Length;
			
			while (startIndex < strLength)
			{
				// Copies the text up to each backslash and then decodes the two-character escape
				// after it; startIndex skips both characters.
				int targetCharIndex = source.IndexOf("\\", startIndex);
				if (targetCharIndex > -1)
				{
					str = str + source.Substring(startIndex, (targetCharIndex - startIndex));
					startIndex = targetCharIndex + 2;
					string ch = source.Substring(targetCharIndex + 1, 1);
					// Lowercasing makes the escape letter case-insensitive, so \N is read like \n.
					switch (ch.ToLower())
					{
						case "\"":
							str = str + "\"";
							break;
						
						case "/":
							str = str + "/";
							break;
						
						case "\\":
							str = str + "\\";
							break;
						
						case "b":
							str = str + "\b";
							break;
						
						case "f":
							str = str + "\f";
							break;
						
						case "n":
							str = str + "\n";
							break;
						
						case "r":
							str = str + "\r";
							break;
						case "t":
							str = str + "\t";
							break;
						case "u":
							string uString = source.Substring(startIndex, 4);
							uint uInt = uint.Parse(uString, NumberStyles.HexNumber);
							// One UTF-16 unit; a pair of escapes for a character beyond the basic plane adds
							// both of its surrogates.
							str += (char)uInt;
							startIndex += 4;
							continue;
						default:
							// An unknown escape is kept as written, backslash included.
							str = str + "\\" + ch;
							break;
					}
				} else {
					// With no backslash left, the rest of the text is appended as is.
					return str + source.Substring(startIndex);
				}
			}
			
			return str;
		}
	}
}
