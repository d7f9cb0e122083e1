// JSON text to and from the plain object trees that the game's JSON plugins use (Dictionary<string, object>,
// List<object>, long, double, bool, string, null), handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

internal static class JsonTree
{
	internal static object Parse(string json)
	{
		try
		{
			// Malformed JSON gives null here, whereas JsonDocument.Parse throws JsonException.
			// Disposing the document is safe because ToTree copies every value out first.
			using (JsonDocument lDoc = JsonDocument.Parse(json)) return ToTree(lDoc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static object ToTree(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> lObject = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) lObject[p.Name] = ToTree(p.Value);
				return lObject;
			case JsonValueKind.Array:
				List<object> lList = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) lList.Add(ToTree(i));
				return lList;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long lLong;
				// A number that fits a long becomes a long, and any other becomes a double. So 3
				// gives 3L, while 3.0, 3.5 and 1e20 give doubles, because TryGetInt64 fails on a
				// fraction, an exponent or an out-of-range value.
				return e.TryGetInt64(out lLong) ? (object)lLong : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	/// <summary>Sets the public fields and settable properties of target that the tree names, nested objects and arrays too.</summary>
	internal static object Fill(object target, Dictionary<string, object> data)
	{
		if (data == null) return target;
		foreach (System.Reflection.MemberInfo m in target.GetType().GetMembers())
		{
			System.Reflection.FieldInfo f = m as System.Reflection.FieldInfo;
			System.Reflection.PropertyInfo p = m as System.Reflection.PropertyInfo;
			object lValue;
			if ((f == null || f.IsInitOnly) && (p == null || !p.CanWrite || p.GetIndexParameters().Length > 0)) continue;
			if (!data.TryGetValue(m.Name, out lValue)) continue;
			lValue = To(f != null ? f.FieldType : p.PropertyType, lValue);
			if (f != null) f.SetValue(target, lValue);
			else p.SetValue(target, lValue);
		}
		return target;
	}

	static object To(Type type, object value)
	{
		if (value == null || type == typeof(object)) return value;
		if (type.IsEnum) return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
		if (type.IsArray)
		{
			IList lItems = value as IList ?? new object[0];
			Array lArray = Array.CreateInstance(type.GetElementType(), lItems.Count);
			for (int i = 0; i < lItems.Count; i++) lArray.SetValue(To(type.GetElementType(), lItems[i]), i);
			return lArray;
		}
		if (value is Dictionary<string, object>) return Fill(Activator.CreateInstance(type), (Dictionary<string, object>)value);
		return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	internal static string Write(object value)
	{
		using (MemoryStream lStream = new MemoryStream())
		{
			using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream)) Write(lWriter, value);
			return Encoding.UTF8.GetString(lStream.ToArray());
		}
	}

	static void Write(Utf8JsonWriter w, object value)
	{
		if (value == null) w.WriteNullValue();
		else if (value is string) w.WriteStringValue((string)value);
		else if (value is bool) w.WriteBooleanValue((bool)value);
		else if (value is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry p in (IDictionary)value)
			{
				w.WritePropertyName(p.Key.ToString());
				Write(w, p.Value);
			}
			w.WriteEndObject();
		}
		else if (value is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object i in (IEnumerable)value) Write(w, i);
			w.WriteEndArray();
		}
		else if (value is float || value is double || value is decimal) w.WriteNumberValue(System.Convert.ToDouble(value));
		else if (value is System.Enum) w.WriteNumberValue(System.Convert.ToInt64(value));
		else if (value is System.IConvertible && !(value is char)) w.WriteNumberValue(System.Convert.ToInt64(value));
		else w.WriteStringValue(value.ToString());
	}
}
