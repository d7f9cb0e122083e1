// Stand-in for Prime31's JSON extension methods, handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;

namespace Prime31
{
	public static class JsonExtensions
	{
		public static string toJson(this IDictionary obj) { return JsonTree.Write(obj); }
		public static Dictionary<string, object> dictionaryFromJson(this string json) { return JsonTree.Parse(json) as Dictionary<string, object>; }
	}
}
