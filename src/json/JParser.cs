/*
 * Entry points of the JSON library. decode primes a tokenizer with its first token and parses one
 * value. encode accepts only an ArrayList or a Hashtable at the top level: arrays go straight
 * through JSerialize, while objects are written as braces around serialized key:value pairs.
 */
using System.Collections;

namespace json {
	public class JParser {
		
		public JParser () {
		}

		private static string versionStr = "v1.01";

		public static object decode(string jString) {
			JTokenizer jt = new JTokenizer(jString);
			jt.nextToken();
			return jt.parseValue();
		}

		public static string encode(object jObj) {
			bool jFirstEntry = true;
			string encodeStr = string.Empty;

			JSerialize serializer = new JSerialize();
			
			if (jObj is ArrayList) {
				return encodeStr + serializer.scanObject(jObj);
			}
			
			if (!(jObj is Hashtable)) {
				throw JError.createSimpleError("JSON Encoding Error", "The first element must be either a hashtable or array");
			}
			
			encodeStr = "{";
			
			Hashtable asoObject = (Hashtable)jObj;
			IDictionaryEnumerator entries = asoObject.GetEnumerator();
			
			while (entries.MoveNext()) {
				if (!jFirstEntry) {
					encodeStr += ",";
				}
				
				string dKey = entries.Key.ToString();
				object dValue = entries.Value;
				
				// Keys go through ToString and then scanObject, so they always come out as quoted
				// strings.
				encodeStr = encodeStr + serializer.scanObject(dKey) + ":" + serializer.scanObject(dValue);
				jFirstEntry = false;
			}
			
			encodeStr += "}";
			return encodeStr;
		}


		public static string getLibraryVersion() {
			return versionStr;
		}
	}
}
