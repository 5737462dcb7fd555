/*
 * Converts ArrayList, Hashtable, string, bool, float, int and null into JSON text by recursive
 * dispatch in scanObject. Any other type, such as double or long, throws. Numbers use the
 * invariant culture, so the decimal separator is always a dot. Strings are escaped one UTF-16 unit
 * at a time.
 */
using System;
using System.Collections;
using System.Globalization;

namespace json {
	public class JSerialize {
		
		public JSerialize () {
		}

		public string scanObject(object obj) {
			if (obj is string) {
				return serializeString(obj);
			};
			
			if (obj is ArrayList) {
				return serializeArray((ArrayList)obj);
			};
			
			if (obj is bool) {
				return serializeBoolean((bool)obj);
			};
			
			if (obj is float) {
				return serializeNumber((float)obj);
			};
			
			if (obj is int) {
				return serializeInt((int)obj);
			};
			
			if (obj is Hashtable) {
				return serializeObject((Hashtable)obj);
			};
			
			if (obj == null) {
				return "null";
			}

			throw JError.createSimpleError("JSON Encoding Error", "Unknown object type encountered: " + obj.GetType());
		}
		
		private string serializeArray(ArrayList arrayObj) {
			bool jFirstEntry = true;
			string encodeStr = "[";
			for (int i = 0; i < arrayObj.Count; i++) {
				if (!jFirstEntry) {
					encodeStr += ",";
				}
				
				object objValue = arrayObj[i];
				encodeStr += scanObject(objValue);
				jFirstEntry = false;
			}
			
			encodeStr += "]";
			return encodeStr;
		}

		private string serializeBoolean(bool boolObj) {
			// bool.ToString gives True or False, so it is lowered to the JSON literals.
			return boolObj.ToString().ToLower();
		}
		
		private string serializeNumber(float numObj) {
			return Convert.ToString(numObj, CultureInfo.InvariantCulture);
		}
		
		private string serializeInt(int numObj) {
			return Convert.ToString(numObj, CultureInfo.InvariantCulture);
		}
		
		private string serializeObject(Hashtable objectObj) {
			bool jFirstEntry = true;
			string encodeStr = "{";
			
			// Entries come out in the Hashtable's own enumeration order.
			IDictionaryEnumerator entries = objectObj.GetEnumerator();
			while (entries.MoveNext()) {
				if (!jFirstEntry) {
					encodeStr += ",";
				}
				
				string dKey = entries.Key.ToString();
				object dValue = entries.Value;
				// Keys are written through ToString, so an int key 3 becomes "3".
				encodeStr = encodeStr + serializeString(dKey) + ":" + scanObject(dValue);

				jFirstEntry = false;
			}

			encodeStr += "}";
			return encodeStr;
		}
		
		private string serializeString(object stringObj) {
			string encodeStr = "\"";
			string str = (string)stringObj;
			
			int strLength = str.Length;
			for (int i = 0; i < strLength; i++) {
				string s = str.Substring(i, 1);
				char[] chars = s.ToCharArray();

				if (chars[0] == '\r')
				encodeStr += "\\r";
				else if (chars[0] == '\"')
				encodeStr += "\\\"";
				else if (chars[0] == '\\')
				encodeStr += "\\\\";
				else if (chars[0] == '\t')
				encodeStr += "\\t";
				else if (chars[0] == '\f')
				encodeStr += "\\f";
				else if (chars[0] == '\n')
				encodeStr += "\\n";
				else if (chars[0] == '\b')
				encodeStr += "\\b";
				else if (chars[0] >= 32 && chars[0] <= 126)
					encodeStr += s;
				else
					encodeStr = encodeStr + "\\u" + Convert.ToString((int)chars[0], 16).PadLeft(4, '0');					
			}

			 return encodeStr + "\"";
		}
	}
}
