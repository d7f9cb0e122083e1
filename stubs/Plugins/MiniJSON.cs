// Stand-in for the MiniJSON plugin, handed on to System.Text.Json: objects come back as Dictionary<string, object>,
// arrays as List<object>, numbers as long or double.
namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return json == null ? null : JsonTree.Parse(json); }
		public static string Serialize(object obj) { return JsonTree.Write(obj); }
	}
}
