/*
 * Loads Unity assets by relative path through ordered lists of themes. A theme's index text, a
 * count then one path per line, is read from Resources or an asset bundle into ThemeData and
 * wrapped in a ThemeView keyed by theme name. A stack of Context objects holds theme orders;
 * lookups scan the top context from its last theme back to its first, so later themes override
 * earlier ones, and stop at the first loaded theme whose index lists the path. Themes must be
 * loaded and a context pushed before lookups that Peek the stack, since Peek on an empty stack
 * throws.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Stores a prefix, a suffix defaulting to ".prefab", and theme lists to include or exclude,
/// exactly as passed; omitted arrays stay null.
/// </summary>
public class ResManAsset : PropertyAttribute
{
	public string prefix {get; private set;}
	public string suffix {get; private set;}
	public string[] includeThemes {get; private set;}
	public string[] excludeThemes {get; private set;}
	
	public ResManAsset(string prefix = null, string suffix = ".prefab", string[] includeThemes = null, string[] excludeThemes = null)
	{
		this.prefix = prefix;
		this.suffix = suffix;
		this.includeThemes = includeThemes;
		this.excludeThemes = excludeThemes;
	}
}

public class ResManThemePopup : PropertyAttribute
{
	public bool excludeCore {get; private set;}
	
	public ResManThemePopup(bool excludeCore = false)
	{
		this.excludeCore = excludeCore;
	}
}

public class ResMan
{
	// --------------------------------------------------------
	// STATIC MEMBERS

	private static ResMan _Instance = null;
 	/// <summary>
 	/// A plain static slot: nothing here creates a ResMan, so it stays null until assigned, which
 	/// hasInstance reports.
 	/// </summary>
 	public static ResMan Instance { get { return _Instance; } set { _Instance = value; } }

	public static bool hasInstance { get { return _Instance != null; }  }

	// Call this when Application.isPlaying is no longer true,  e.g. in the editor
	public static void DestroyInstance()
	{
		// Only clears the static slot; the old object's themes and context stack are left as they
		// were.
		_Instance = null;
	}
	
   // ---------------------------------
	// A "Context" is a list of themes,
	// wherein themeContexts are searched
	// for a particular theme option.

	[Serializable]
	public class Context : ISerializationCallbackReceiver
	{
		/// <summary>
		/// themeOrder and toString are serialized; toStringHash is not, so OnAfterDeserialize
		/// recomputes it from toString.
		/// </summary>
		[SerializeField]
		private List<string> themeOrder = new List<string>();
		
		[SerializeField]
		private string toString = string.Empty;
		int toStringHash;
		
		public Context(params string[] pThemeOrder)
		{
			Init(pThemeOrder);
		}
		
		public Context(IEnumerable<string> pThemeOrder)
		{
			Init(pThemeOrder);
		}
		
		/// <summary>
		/// Splits on '.', so "Core.Forest" gives ["Core", "Forest"]; an empty string gives one
		/// empty theme name.
		/// </summary>
		public Context (string pThemeOrder)
		{
			Init (pThemeOrder.Split (new char[] { '.' }));
		}

		public int count { get { return themeOrder.Count; } }
		
		public string this[int pIndex] { get { return themeOrder[pIndex]; } }
	
		private void Init(IEnumerable<string> pThemeOrder)
		{
			// Copies the sequence, so later changes to the caller's array do not alter this
			// context; toString and its hash are derived right after.
			themeOrder = new List<string> (pThemeOrder);
			toString = ThemeOrderToString(themeOrder);
			CreateHashes ();
		}

		public void OnAfterDeserialize()
		{
			CreateHashes();
		}
		
		public void OnBeforeSerialize()
		{
		}
		
		private void CreateHashes()
		{
			toStringHash = toString.GetHashCode();
		}
	
		/// <summary>
		/// Joins with '.', e.g. ["Core", "Forest"] gives "Core.Forest", which the string
		/// constructor splits back as long as no name holds a '.'.
		/// </summary>
		public static string ThemeOrderToString (List<string> pThemeOrder)
		{
			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < pThemeOrder.Count; ++i) {
				if (i > 0) {
					sb.Append (".");
				}
				sb.Append (pThemeOrder [i]);
			}
			return sb.ToString ();
		}

		public bool Contains (string pTheme)
		{
			for (int i = 0; i < themeOrder.Count; ++i) {
				if (themeOrder [i] == pTheme) {
					return true;
				}
			}
			return false;
		}

		public override string ToString ()
		{
			return toString;
		}
		
		// Might as well make this weird object play nice with
		// various standard C# idioms.
		public override bool Equals(object obj) 
		{
			// If parameter is null return false.
			if (obj == null) { return false; }

			// If parameter cannot be cast to Context return false.
			Context p = obj as Context;
			// Comparing as object bypasses any user-defined == and just tests whether the cast
			// failed.
			if ((System.Object)p == null) { return false; }

		 	 // Return true if the fields match:
			return toStringHash == p.toStringHash
				&& toString == p.toString;
		}

	 	/// <summary>
	 	/// Two contexts are equal when their dotted strings match, however they were built; the
	 	/// hash check is a cheap early reject before the string compare.
	 	/// </summary>
	 	public bool Equals(Context s) 
		{
			// If parameter is null return false:
			if ((object)s == null) { return false; }

			// Return true if the fields match:
			return toStringHash == s.toStringHash
				&& toString == s.toString;
		}
		
		public override int GetHashCode ()
		{
			return toStringHash;
		}
	}

	// --------------------------------
	// A ThemeData contains only the filename information
	// for each content search

	public class ThemeData
	{
		public List<string> files = new List<string>();
	
		// Not cached, since intended to be an editor-only facility
		public string WriteToString()
		{
			StringBuilder sb = new StringBuilder();
			// Layout: first line the file count, then one path per line; LoadFromString reads the
			// same layout.
			sb.AppendLine(string.Empty + files.Count);
			for (int i = 0; i < files.Count; ++i)
			{
				sb.AppendLine(files[i]);
			}
			return sb.ToString();
		}
	
		public void LoadFromString(string str)
		{
			var stringReader = new StringReader(str);
			string line = stringReader.ReadLine();
			// Int32.Parse throws on a missing or non-numeric first line; the count only presizes
			// the list and is not checked against the lines that follow, and lines are appended to
			// any already held.
			int length = Int32.Parse(line);
			files.Capacity = length;
			while ((line = stringReader.ReadLine()) != null)
			{
				files.Add(line);
			}
		}
	}
	
	// --------------------------------------------------------
	// ThemeView for loadable content provided by an index+Resources dir or
	// a single prepared bundle.
	
	public class ThemeView
	{
		public string name;
		public Dictionary<string, FileEntry> files;
		public AssetBundle assetBundle;

		public ThemeView(string name, ThemeData data, AssetBundle bundle = null)
		{
			this.name = name;
			this.assetBundle = bundle;
			// Each indexed path becomes a key; Dictionary.Add throws if the index lists the same
			// path twice.
			files = new Dictionary<string, FileEntry>(data.files.Count);
			for (int i = 0; i < data.files.Count; ++i)
			{
				files.Add(data.files[i], new FileEntry(data.files[i]));
			}
		}
		
		public bool HasFile(string resManPath)
		{
			return files.ContainsKey(resManPath);
		}
			
		public bool TryLoadFile(string resManPath, Type assetType, out UnityEngine.Object obj)
		{
			FileEntry entry;
			if (files.TryGetValue(resManPath, out entry))
			{
				// Resources.Load takes paths without extensions, hence extensionlessPath.
				string fullResourcePath = GetFullResourcePath(entry.extensionlessPath);
				// Bundle themes load straight from the bundle; others go through Resources with
				// the theme prefix added by GetFullResourcePath.
				if (assetBundle)
				{
					obj = assetBundle.Load(fullResourcePath, assetType);
				}
				else
				{
					obj = Resources.Load(fullResourcePath, assetType);
				}
				
				// Returns true whenever the path is indexed, even if the load itself yields null,
				// so callers stop searching at this theme.
				return true;
			}
			
			obj = null;
			return false;
		}
		
		/// <summary>
		/// E.g. "cat/dead" in theme "Forest" gives "Themes/Forest/cat/dead", in "Core" gives
		/// "Core/cat/dead", and in a bundle stays "cat/dead".
		/// </summary>
		public string GetFullResourcePath(string resManPath)
		{
			if (assetBundle)
			{
				// Use ResMan:File for assetBundle-based names, since they're already prettified.
				return resManPath;
			}
			if (name == "Core")
			{
				return string.Format("{0}/{1}", "Core", resManPath);
			}
			return string.Format("Themes/{0}/{1}", name, resManPath);
		}
		
		public class FileEntry
		{
			public string resManPath {get; private set;}
			public string extensionlessPath {get; private set;} // e.g. "cat / dead"
			public string extension {get; private set;}
			
			public FileEntry(string resManPath)
			{
				this.resManPath = resManPath;
				// LIMITATION: There is an edge case where a directory with a '.' in the name and no extension
				// will cause a wrong result.  Somewhat unlikely.
				int dotIndex = resManPath.LastIndexOf ('.');
				int slashIndex = resManPath.LastIndexOf ('/');
				// A dot before the last slash belongs to a folder, so "a.b/c" keeps its whole path
				// while "cat/dead.prefab" becomes "cat/dead".
				if (dotIndex < slashIndex)
				{
					dotIndex = -1;
				}
				if (dotIndex == -1)
				{
					extensionlessPath = resManPath;
				}
				else
				{
					extensionlessPath = resManPath.Substring (0, dotIndex);
				}
			}
		}
	}
	
	private Dictionary<string, ThemeView> loadedThemes = new Dictionary<string, ThemeView>();
	/// <summary>
	/// The top entry is the current context; Peek and Pop throw InvalidOperationException when the
	/// stack is empty.
	/// </summary>
	private Stack<Context> contextStack = new Stack<Context> ();
	
	public Context currentContext
	{
		get { return contextStack.Peek(); }
	}
	
	public int contextStackCount
	{
		get { return contextStack.Count; }
	}
	
	public void PushThemeContext(Context context)
	{
		this.contextStack.Push(context);
	}
	
	public void PopThemeContext()
	{
		this.contextStack.Pop ();
	}
	
	public void LoadThemeIndex(string themeName, AssetBundle assetBundle = null)
	{
		TextAsset themeIndexTextAsset;
		// Without a bundle the index comes from "Core/index" or "Themes/<name>/index" in
		// Resources; in a bundle it is always the asset named "index".
		if (assetBundle == null)
		{
			string resourcePath;
			if (themeName == "Core")
			{
				resourcePath = "Core/index";
			}
			else
			{
				resourcePath = "Themes/" + themeName + "/index";
			}
			themeIndexTextAsset = Resources.Load<TextAsset>(resourcePath);
			if (themeIndexTextAsset == null)
			{
				Debug.LogError("[ResMan] Theme not found:" + themeName + " at:" + resourcePath);
				// A missing index is logged and the theme left unregistered, so context-based
				// lookups skip it.
				return;
			}
		}
		else
		{
			themeIndexTextAsset = (TextAsset)assetBundle.Load("index", typeof(TextAsset));
			if (themeIndexTextAsset == null)
			{
				Debug.LogError("[ResMan] Theme index " + themeName + " not found in assetbundle: " + assetBundle.name);
				return;
			}
		}
		ThemeData themeData = new ThemeData();
		themeData.LoadFromString(themeIndexTextAsset.text);			
		this.LoadThemeFromData(themeName, themeData, assetBundle);
	}
	
	public void LoadThemeFromData(string themeName, ThemeData data, AssetBundle assetBundle = null)
	{
		// Each theme name may be registered once; a second load throws rather than replacing the
		// view.
		if (this.loadedThemes.ContainsKey(themeName))
		{
			throw new System.Exception("[ResMan] ThemeData already loaded for theme: " + themeName);
		}
		ThemeView themeView = new ThemeView(themeName, data, assetBundle);
		this.loadedThemes.Add(themeName, themeView);
	}
	
	public bool IsFolder (string pResManPath)
	{
		// Any '.' anywhere counts as an extension, so "a.b/c" is not treated as a folder.
		int extensionIndex = pResManPath.LastIndexOf ('.');
		return extensionIndex == -1;
	}

	public string[] GetListOfLoadedThemes()
	{
		string[] keyArray = new string[loadedThemes.Count];
		// Names come out in the dictionary's enumeration order, which need not match load order.
		Dictionary<string, ThemeView>.KeyCollection.Enumerator themeNameEnumerator = loadedThemes.Keys.GetEnumerator();
		int index = 0;
		while(themeNameEnumerator.MoveNext()) keyArray[index++] = themeNameEnumerator.Current;
		return keyArray;
	}

	public bool TryGetLoadedThemeFiles(string pThemeName, out string[] pFileList)
	{
		ThemeView themeView;
		if(!loadedThemes.TryGetValue(pThemeName, out themeView))
		{
			pFileList = null;
			return false;
		}
		pFileList = themeView.files.Values.Select( fileEntry => fileEntry.resManPath ).ToArray();
		return true;
	}

	public string GetThemeOrder()
	{
		StringBuilder sb = new StringBuilder ();
		Context themeContext = this.contextStack.Peek ();
		int offset = themeContext.count;
		// Walks the top context backwards, giving search order: "Core.Forest" yields
		// "Forest,Core".
		while (--offset >= 0)
		{
			string themeName = themeContext [offset];
			sb.Append (themeName);

			if (offset > 0)
			{
				sb.Append (",");
			}
		}
		return sb.ToString ();
	}

	public bool IsThemeLoaded(string theme)
	{
		return this.loadedThemes.ContainsKey(theme);
	}
	
	public bool AreContextsThemesLoaded(Context pContext)
	{
		// An empty context counts as fully loaded.
		for (int i = 0; i < pContext.count; ++i)
		{
			if (!this.loadedThemes.ContainsKey(pContext[i]))
			{
				return false;
			}
		}
		return true;
	}
	
	/////////////////////////////////////////////////////////////////////////////

	public bool HasFile(string resManPath)
	{
		Context themeContext = this.contextStack.Peek();
		int offset = themeContext.count;
		// True when any loaded theme indexes the path, scanning back from the end as a load does.
		// Unloaded themes are skipped.
		while(--offset >= 0)
		{
			string themeName = themeContext[offset];
			ThemeView themeView = null;
			if (this.loadedThemes.TryGetValue(themeName, out themeView) && themeView.HasFile (resManPath))
			{
				return true;
			}
		}
		
		return false;
	}

	public bool HasFile(string themeName, string resManPath)
	{
		// The indexer throws KeyNotFoundException when the theme is not loaded, unlike the lookups
		// that return false.
		ThemeView theme = this.loadedThemes[themeName];
		return theme.HasFile(resManPath);
	}

	public bool HasFileInAnyTheme(string themeName, string resManPath)
	{
		// Checks only the named theme, with the same KeyNotFoundException when it is not loaded.
		ThemeView theme = this.loadedThemes[themeName];
		return theme.HasFile(resManPath);
	}
	
	public bool TryLoadObjectWithTheme(string themeName, string resManPath, Type assetType, out UnityEngine.Object obj)
	{
		ThemeView themeView;
		// An empty path, an unloaded theme or an unindexed path all give false with obj null.
		if (!string.IsNullOrEmpty(resManPath) && this.loadedThemes.TryGetValue(themeName, out themeView) && themeView.TryLoadFile(resManPath, assetType, out obj))
		{
			return true;
		}
		obj = null;
		return false;
	}
	
	public bool TryLoadObjectWithTheme<T>(
		string themeName,
		string resManPath,
		out T obj) where T : UnityEngine.Object
	{
		UnityEngine.Object unityObject;
		bool ret = TryLoadObjectWithTheme(themeName, resManPath, typeof(T), out unityObject);
		
		// The load was filtered by typeof(T), so this cast gets a T or null.
		obj = (T)unityObject;
		return ret;
	}

	public bool TryLoadObject<T>(string resManPath, out T asset) where T : UnityEngine.Object
	{
		return TryLoadObjectWithContext(contextStack.Peek(), resManPath, out asset);
	}

	public bool TryLoadObjectWithContext<T>(Context themeContext, string resManPath, out T asset) where T : UnityEngine.Object
	{
		int offset = themeContext.count;
		// Tries themes from last to first: with "Core.Forest", Forest is asked before Core, and
		// the first theme indexing the path ends the search.
		while(--offset >= 0)
		{
			string themeName = themeContext[offset];
			if (TryLoadObjectWithTheme(themeName, resManPath, out asset))
			{
				return true;
			}
		}
		asset = null;
		return false;
	}

	public T LoadObject<T>(string resManPath)
		where T : UnityEngine.Object // Hides missing type error
	{
		// Same search as TryLoadObjectWithContext on the top context, but a miss returns null
		// instead of false.
		Context themeContext = this.contextStack.Peek();
		T obj;
		int offset = themeContext.count;
		while(--offset >= 0)
		{
			string themeName = themeContext[offset];
			if (this.TryLoadObjectWithTheme(themeName, resManPath, out obj))
			{
				return obj;
			}
		}
		return null;
	}

	public T LoadObjectWithContext<T>(Context context, string resManPath) where T : UnityEngine.Object
	{
		// Pushing makes LoadObject's Peek see this context; popping afterwards restores the
		// previous top.
		this.PushThemeContext(context);
		T ret = LoadObject<T>(resManPath);
		this.PopThemeContext();
		return ret;
	}

	public T LoadObjectWithTheme<T>(
		string themeName,
		string resManPath
		)
		where T : UnityEngine.Object // Hides missing type error
	{
		return (T)LoadObjectWithTheme(themeName, resManPath, typeof (T));
	}
	
	public UnityEngine.Object LoadObjectWithTheme(
		string themeName,
		string resManPath,
		Type assetType
		)
	{
		ThemeView themeView;
		UnityEngine.Object obj;
		if (!string.IsNullOrEmpty(resManPath) && this.loadedThemes.TryGetValue(themeName, out themeView) && themeView.TryLoadFile(resManPath, assetType, out obj))
		{
			return obj;
		}

		return null;
	}

	public static string PrettyAssetName(string assetPath)
	{
		if(string.IsNullOrEmpty(assetPath))
		{
			return assetPath;
		}
		
		// For "Themes/Forest/cat/dead.prefab" the last '/' is at 17 and the '.' at 22, so the
		// result is the 4 characters from 18: "dead".
		int beginningOfFilenameIndex = assetPath.LastIndexOf('/');
		if (beginningOfFilenameIndex == -1)
		{
			beginningOfFilenameIndex = 0;
		}
		else
		{
			++beginningOfFilenameIndex;
		}
		// Assumes that there's no folders with '.' *and*
		// that there's no files without extensions
		int extensionIndex = assetPath.LastIndexOf(".");
		// A dot before the filename start belongs to a folder, so "a.b/c" returns "c".
		if(extensionIndex == -1 || extensionIndex < beginningOfFilenameIndex)
		{
			extensionIndex = assetPath.Length;
		}
		return assetPath.Substring(beginningOfFilenameIndex, extensionIndex - beginningOfFilenameIndex);
	}
}
