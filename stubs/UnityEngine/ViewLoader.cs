// Stand-in for Unity's scene and prefab deserialisation: builds the objects of a JSON view under
// EngineHost.ResourcesPath, adds their components by type name, sets their serialised fields and resolves
// references to objects of the view by path ("UI/Panel") and to other views by name ("view:Name").
//
// A view file is one object or an array of them:
//   { "name": "UI", "active": true, "layer": 5, "tag": "T", "position": [0,0,0], "rotation": [0,0,0], "scale": [1,1,1],
//     "components": [ { "type": "UILabel", "enabled": true, "mText": "Hi" } ], "children": [ ... ] }
// An object { "view": "Other" } (with an optional "name", "active" and "position") builds the view Other in its place.
// A reference is "path/in/view" (a view built inside another also finds the paths of the one around it) or
// "view:Other", with "#Type" to pick a component; an object is an inline asset (its "name" names it);
// "resource:Path" is what Resources.Load gives for Path (a text file for a TextAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		/// <summary>The roots of a view file; a view built inside another also sees the roots of the one around it.</summary>
		sealed class Scope
		{
			public readonly List<GameObject> m_Roots = new List<GameObject>();
			public Scope m_Outer;

			public GameObject Find(string name)
			{
				GameObject go = m_Roots.Find(r => r.name == name);
				return go != null || m_Outer == null ? go : m_Outer.Find(name);
			}
		}

		sealed class Pending
		{
			public object m_Target;
			public JsonElement m_Spec;
			public Scope m_Roots;
			public string m_View;
		}

		internal static void Reset() { s_Prefabs.Clear(); }

		internal static GameObject[] LoadScene(string view)
		{
			GameObject[] lRoots = Build(view);
			foreach (GameObject go in lRoots)
				if (go.activeInHierarchy) Engine.ActiveChanged(go, true);
			return lRoots;
		}

		/// <summary>A view built once as a prefab: it stays out of the scene and is cloned by Instantiate.</summary>
		internal static GameObject LoadPrefab(string view)
		{
			GameObject lPrefab;
			if (s_Prefabs.TryGetValue(view, out lPrefab)) return lPrefab;
			if (!File.Exists(FilePath(view))) return null;
			bool lWasAsset = Engine.s_BuildingAsset;
			Engine.s_BuildingAsset = true;
			try { lPrefab = Build(view)[0]; }
			finally { Engine.s_BuildingAsset = lWasAsset; }
			s_Prefabs[view] = lPrefab;
			return lPrefab;
		}

		static string FilePath(string view) { return EngineHost.ResourceFile(view + ".json"); }

		static GameObject[] Build(string view)
		{
			List<Pending> lPending = new List<Pending>();
			List<GameObject> lRoots;
			Engine.s_Suspend++;
			try
			{
				lRoots = BuildFile(view, null, lPending, null);
				foreach (Pending p in lPending) SetFields(p.m_Target, p.m_Spec, p);
			}
			finally { Engine.s_Suspend--; }
			return lRoots.ToArray();
		}

		static List<GameObject> BuildFile(string view, Transform parent, List<Pending> pending, Scope outer)
		{
			string lPath = FilePath(view);
			if (!File.Exists(lPath)) throw new FileNotFoundException("View not found: " + view, lPath);
			using (JsonDocument lDoc = JsonDocument.Parse(File.ReadAllText(lPath), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				Scope lScope = new Scope { m_Outer = outer };
				List<GameObject> lRoots = lScope.m_Roots;
				JsonElement lRoot = lDoc.RootElement.Clone();
				if (lRoot.ValueKind == JsonValueKind.Array)
					foreach (JsonElement e in lRoot.EnumerateArray()) lRoots.Add(BuildObject(e, parent, view, lScope, pending));
				else lRoots.Add(BuildObject(lRoot, parent, view, lScope, pending));
				return lRoots;
			}
		}

		static GameObject BuildObject(JsonElement spec, Transform parent, string view, Scope roots, List<Pending> pending)
		{
			JsonElement e;
			GameObject go;
			if (spec.TryGetProperty("view", out e))
			{
				go = BuildFile(e.GetString(), parent, pending, roots)[0];
				if (spec.TryGetProperty("name", out e)) go.name = e.GetString();
				if (spec.TryGetProperty("active", out e)) go.m_ActiveSelf = e.GetBoolean();
				if (spec.TryGetProperty("position", out e)) go.transform.m_LocalPosition = (Vector3)Convert(e, typeof(Vector3), null);
				return go;
			}
			go = new GameObject(spec.TryGetProperty("name", out e) ? e.GetString() : "GameObject");
			go.transform.SetParent(parent, false);
			if (spec.TryGetProperty("active", out e)) go.m_ActiveSelf = e.GetBoolean();
			if (spec.TryGetProperty("layer", out e)) go.layer = e.GetInt32();
			if (spec.TryGetProperty("tag", out e)) go.tag = e.GetString();
			if (spec.TryGetProperty("position", out e)) go.transform.m_LocalPosition = (Vector3)Convert(e, typeof(Vector3), null);
			if (spec.TryGetProperty("rotation", out e)) go.transform.m_LocalRotation = (Quaternion)Convert(e, typeof(Quaternion), null);
			if (spec.TryGetProperty("scale", out e)) go.transform.m_LocalScale = (Vector3)Convert(e, typeof(Vector3), null);
			if (spec.TryGetProperty("components", out e))
			{
				foreach (JsonElement c in e.EnumerateArray())
				{
					string lTypeName = c.GetProperty("type").GetString();
					Type lType = FindType(lTypeName);
					if (lType == null) throw new InvalidDataException("View " + view + ": no component type " + lTypeName);
					Component lComponent = lType == typeof(Transform) ? go.transform : go.AddComponent(lType);
					JsonElement lEnabled;
					if (lComponent is Behaviour && c.TryGetProperty("enabled", out lEnabled)) ((Behaviour)lComponent).m_Enabled = lEnabled.GetBoolean();
					pending.Add(new Pending { m_Target = lComponent, m_Spec = c, m_Roots = roots, m_View = view });
				}
			}
			if (spec.TryGetProperty("children", out e))
				foreach (JsonElement c in e.EnumerateArray()) BuildObject(c, go.transform, view, roots, pending);
			return go;
		}

		internal static Type FindType(string name)
		{
			Type lType;
			if (s_Types.TryGetValue(name, out lType)) return lType;
			for (int lPass = 0; lPass < 2 && lType == null; lPass++)
			{
				if (lPass == 1)
				{
					// As the player loads every script assembly beside it.
					foreach (string lFile in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
						try { Assembly.Load(AssemblyName.GetAssemblyName(lFile)); } catch (Exception) { }
				}
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					lType = a.GetType(name, false);
					if (lType == null)
						foreach (Type t in SafeTypes(a))
							if (t.Name == name && typeof(Component).IsAssignableFrom(t)) { lType = t; break; }
					if (lType != null) break;
				}
			}
			s_Types[name] = lType;
			return lType;
		}

		static Type[] SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}

		static void SetFields(object target, JsonElement spec, Pending context)
		{
			List<FieldInfo> lFields = Engine.SerializedFields(target.GetType());
			foreach (JsonProperty p in spec.EnumerateObject())
			{
				if (target is Component && (p.Name == "type" || p.Name == "enabled")) continue;
				if (target is Object && !(target is Component) && p.Name == "name")
				{
					((Object)target).name = p.Value.GetString();
					continue;
				}
				FieldInfo lField = lFields.Find(f => f.Name == p.Name);
				if (lField == null)
				{
					Debug.LogError("View " + context.m_View + ": " + target.GetType().Name + " has no serialised field " + p.Name);
					continue;
				}
				lField.SetValue(target, Convert(p.Value, lField.FieldType, context));
			}
			if (target is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)target).OnAfterDeserialize();
		}

		/// <summary>Sets one serialised field from JSON text, as the inspector would.</summary>
		internal static void SetField(Component target, string field, string json)
		{
			using (JsonDocument lDoc = JsonDocument.Parse("{\"" + field + "\":" + json + "}"))
				SetFields(target, lDoc.RootElement, new Pending { m_Roots = new Scope(), m_View = "(host)" });
		}

		static object Convert(JsonElement v, Type t, Pending context)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDecimal(), t);
			if (typeof(Object).IsAssignableFrom(t)) return Reference(v, t, context);
			if (t.IsArray)
			{
				List<JsonElement> lItems = new List<JsonElement>(v.EnumerateArray());
				Array lArray = Array.CreateInstance(t.GetElementType(), lItems.Count);
				for (int i = 0; i < lItems.Count; i++) lArray.SetValue(Convert(lItems[i], t.GetElementType(), context), i);
				return lArray;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Activator.CreateInstance(t);
				foreach (JsonElement i in v.EnumerateArray()) lList.Add(Convert(i, t.GetGenericArguments()[0], context));
				return lList;
			}
			if (t == typeof(AnimationCurve) && v.ValueKind == JsonValueKind.Array)
				return new AnimationCurve((Keyframe[])Convert(v, typeof(Keyframe[]), context));
			if (t == typeof(Quaternion) && v.ValueKind == JsonValueKind.Array && v.GetArrayLength() == 3)
				return Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), context));
			// As Unity's serialiser, a class without a constructor of no arguments is made without one.
			object lValue = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (v.ValueKind == JsonValueKind.Array)
			{
				// A struct given as an array: its fields in declaration order, as [x, y, z] or [r, g, b, a].
				FieldInfo[] lFields = Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public), f => !f.IsInitOnly);
				Array.Sort(lFields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) lFields[i].SetValue(lValue, Convert(e, lFields[i++].FieldType, context));
				return lValue;
			}
			SetFields(lValue, v, context);
			return lValue;
		}

		/// <summary>
		/// "path/in/view", "view:Other" (a prefab), either with "#Type" for a component of that type, or an object
		/// that makes an inline asset (blank art).
		/// </summary>
		static object Reference(JsonElement v, Type t, Pending context)
		{
			if (v.ValueKind == JsonValueKind.Object)
			{
				Object lAsset = (Object)Activator.CreateInstance(t, true);
				SetFields(lAsset, v, context);
				return lAsset;
			}
			string lRef = v.GetString(), lComponentType = null;
			if (lRef.StartsWith("resource:")) return Resources.Load(lRef.Substring(9), t);
			int lHash = lRef.IndexOf('#');
			if (lHash >= 0)
			{
				lComponentType = lRef.Substring(lHash + 1);
				lRef = lRef.Substring(0, lHash);
			}
			GameObject go = null;
			if (lRef.StartsWith("view:")) go = LoadPrefab(lRef.Substring(5));
			else
			{
				string[] lParts = lRef.Split(new[] { '/' }, 2);
				GameObject lRoot = context.m_Roots.Find(lParts[0]);
				Transform lFound = lRoot == null ? null : (lParts.Length > 1 ? lRoot.transform.Find(lParts[1]) : lRoot.transform);
				if (lFound != null) go = lFound.gameObject;
			}
			if (go == null)
			{
				Debug.LogError("View " + context.m_View + ": nothing at " + lRef);
				return null;
			}
			if (t.IsAssignableFrom(typeof(GameObject))) return go;
			Component lComponent = lComponentType == null ? go.GetComponent(t) : go.GetComponent(lComponentType);
			if (lComponent == null) Debug.LogError("View " + context.m_View + ": " + lRef + " has no " + t.Name);
			return lComponent;
		}
	}
}
