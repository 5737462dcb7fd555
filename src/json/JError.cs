/*
 * Builds the exceptions used by the JSON code, and both helpers return them rather than throw.
 * createError cuts up to 15 characters on either side of the failing index out of the input, for
 * example 0 to 20 for index 5. It puts that index, the excerpt and the description into a plain
 * Exception. createSimpleError uses the given name as Source.
 */
using System;

namespace json {
	public class JError : Exception {
		public JError () {
		}

		public static Exception createError(string jString, int jIndex, string description) {
			string problemArea = string.Empty;
			int startIndex = jIndex - 15;
			int endIndex = jIndex + 15;
			
			if (startIndex < 0) {
				startIndex = 0;
			}
			
			if (endIndex > jString.Length) {
				endIndex = jString.Length;
			}
			
			problemArea = jString.Substring(startIndex, (endIndex - startIndex));
			
			Exception err = new Exception("An error occurred while parsing index := " + jIndex + " , problem area := " + problemArea + " , description := " + description);
			err.Source = "JSON Parsing Error";
			return err;
		}
		
		public static Exception createSimpleError(string name, string description) {
			Exception jserr = new Exception(description);
			jserr.Source = name;
			return jserr;
		}
	}
}
