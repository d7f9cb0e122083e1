// Stand-in for Unity's inspector attributes, asset types and Resources. No renderer stands behind it: textures,
// materials and renderers are plain data holders, and missing art is a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

	public class Texture : Object { }

	public enum TextureFormat { RGB565 = 7 }

	public class Texture2D : Texture
	{
		public int width, height;
		public TextureFormat format;

		public Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		/// <summary>A blank texture encodes to no bytes.</summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	/// <summary>A texture a camera renders into; nothing is rendered, Create and Release only mark it.</summary>
	public class RenderTexture : Texture
	{
		public int width, height, depth;
		public bool created { get; private set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public bool Create() { return created = true; }
		public void Release() { created = false; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Unity calls these around serialising the object, and after the view loader has set its fields.</summary>
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	/// <summary>Assets packed apart from the player, looked up by name (Unity 4's Load).</summary>
	public class AssetBundle : Object
	{
		internal readonly System.Collections.Generic.Dictionary<string, Object> m_Assets = new System.Collections.Generic.Dictionary<string, Object>();

		public Object Load(string name, Type type)
		{
			Object lAsset;
			return m_Assets.TryGetValue(name, out lAsset) && type.IsInstanceOfType(lAsset) ? lAsset : null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Reads what a Resources folder would hold from EngineHost.ResourcesPath: text files and views.</summary>
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
			{
				foreach (string lExtension in new[] { ".txt", ".json", ".csv", ".xml", ".bytes" })
				{
					string lFile = EngineHost.ResourceFile(path + lExtension);
					if (File.Exists(lFile)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(lFile) };
				}
				return null;
			}
			GameObject lView = ViewLoader.LoadPrefab(path);
			if (lView == null || systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return lView;
			return lView.GetComponent(systemTypeInstance);
		}

		/// <summary>Nothing is held apart from the objects, so there is nothing to unload.</summary>
		public static void UnloadUnusedAssets() { }
	}
}

namespace UnityEngine.Serialization
{
	/// <summary>The name a field was saved under before it was renamed; no saved view here uses an old name.</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
