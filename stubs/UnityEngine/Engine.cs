// Stand-in for the Unity player loop: the object registry, the lifecycle messages in Unity's order, coroutines,
// Invoke, SendMessage, deferred Destroy and Instantiate of whole object trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> s_Invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		static readonly object s_NotCopied = new object();
		static readonly List<Animation> s_Animations = new List<Animation>();

		/// <summary>Above zero while a view or a clone is built: components wait to be woken until it is whole.</summary>
		internal static int s_Suspend;
		/// <summary>Set while a view is built as a prefab: its objects stay out of the scene.</summary>
		internal static bool s_BuildingAsset;
		static bool s_EndOfFrame;
		/// <summary>What a stand-in leaves for the start of the next frame, such as an ad closing.</summary>
		internal static Action s_NextFrame;

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_Suspend = 0;
			s_BuildingAsset = false;
			s_Animations.Clear();
			Physics.Reset();
			s_NextFrame = null;
		}

		internal static void Register(GameObject go)
		{
			if (s_BuildingAsset) go.m_IsAsset = true;
			else s_Objects.Add(go);
		}

		internal static List<GameObject> LiveObjects() { return s_Objects.FindAll(go => !go.m_Destroyed); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: '" + type.Name + "' is not a component that can be added");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is Collider) Physics.Register((Collider)c);
			if (c is Animation && !go.m_IsAsset) s_Animations.Add((Animation)c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.m_IsAsset)
			{
				s_Behaviours.Add(mb);
				if (s_Suspend == 0 && go.activeInHierarchy) Awaken(mb);
			}
			return c;
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.m_Awoken = true;
			CallMessage(mb, "Awake", null);
			if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) SetOnEnable(mb, true);
		}

		/// <summary>Sends OnEnable or OnDisable, once each way, as the behaviour turns on or off.</summary>
		static void SetOnEnable(MonoBehaviour mb, bool on)
		{
			if (mb.m_OnEnableCalled == on) return;
			mb.m_OnEnableCalled = on;
			CallMessage(mb, on ? "OnEnable" : "OnDisable", null);
		}

		/// <summary>The object and the descendants that follow its activity (children with activeSelf).</summary>
		internal static List<GameObject> Subtree(GameObject root, bool includeInactive)
		{
			List<GameObject> lList = new List<GameObject>();
			AddSubtree(root, includeInactive, lList);
			return lList;
		}
		static void AddSubtree(GameObject go, bool includeInactive, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.transform.m_Children.ToArray())
				if (includeInactive || c.gameObject.m_ActiveSelf) AddSubtree(c.gameObject, includeInactive, list);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (s_Suspend > 0 || go.m_IsAsset) return;
			foreach (GameObject g in Subtree(go, false))
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (nowActive)
					{
						if (!g.activeInHierarchy) break;
						if (!mb.m_Awoken) Awaken(mb);
						else if (mb.m_Enabled) SetOnEnable(mb, true);
					}
					else
					{
						StopCoroutines(mb, x => true);
						SetOnEnable(mb, false);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_Awoken || !mb.gameObject.activeInHierarchy) return;
			SetOnEnable(mb, mb.m_Enabled);
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			foreach (GameObject g in Subtree(go, includeInactive))
				foreach (Component c in g.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] lParts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in LiveObjects())
				{
					if ((name.StartsWith("/") && go.transform.parent != null) || go.name != lParts[0]) continue;
					Transform t = lParts.Length > 1 ? go.transform.Find(lParts[1]) : go.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return LiveObjects().Find(go => go.activeInHierarchy && go.name == name);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			(Type, string) lKey = (type, name);
			MethodInfo lMethod;
			if (s_Methods.TryGetValue(lKey, out lMethod)) return lMethod;
			for (Type t = type; lMethod == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= 1) { lMethod = m; break; }
			s_Methods[lKey] = lMethod;
			return lMethod;
		}

		static object Call(MonoBehaviour mb, MethodInfo method, object value)
		{
			object[] lArgs = null;
			ParameterInfo[] lParams = method.GetParameters();
			if (lParams.Length == 1)
			{
				Type lType = lParams[0].ParameterType;
				lArgs = new[] { value ?? (lType.IsValueType ? Activator.CreateInstance(lType) : null) };
			}
			try
			{
				object lResult = method.Invoke(mb, lArgs);
				// Only Start's returned enumerator is run as a coroutine here; Unity also runs
				// other messages that return IEnumerator, such as OnCollisionEnter, as coroutines.
				if (lResult is IEnumerator && method.ReturnType == typeof(IEnumerator) && method.Name == "Start")
					StartCoroutine(mb, (IEnumerator)lResult);
				return lResult;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool CallMessage(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			Call(mb, m, value);
			return true;
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Call(mb, m, value);
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool lReceived = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) lReceived |= CallMessage(mb, name, value);
			}
			return lReceived;
		}

		/// <summary>Sends a message to every script on an active object (pause, focus, quit).</summary>
		internal static void SendToAll(string name, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, name, value);
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
					return;
				}
				IEnumerator lTop = c.m_Stack.Peek();
				bool lMoved;
				try { lMoved = lTop.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_Stack.Clear();
					continue;
				}
				if (!lMoved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object lYield = lTop.Current;
				if (lYield is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)lYield);
					continue;
				}
				c.m_Wait = lYield;
				c.m_ResumeFrame = Time.frameCount + (lYield is WaitForEndOfFrame && !s_EndOfFrame ? 0 : 1);
				if (lYield is WaitForSeconds) c.m_ResumeTime = Time.time + ((WaitForSeconds)lYield).m_Seconds;
				return;
			}
		}

		static void TickCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || Time.frameCount < c.m_ResumeFrame || (c.m_Wait is WaitForEndOfFrame) != s_EndOfFrame) continue;
				if (c.m_Wait is WaitForSeconds && Time.time < c.m_ResumeTime) continue;
				if (c.m_Wait is Coroutine && !((Coroutine)c.m_Wait).m_Done) continue;
				Step(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)owner && match(c))
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
				}
		}

		internal static void Invoke(MonoBehaviour owner, string name, float time)
		{
			s_Invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(owner, new KeyValuePair<string, float>(name, Time.time + time)));
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			s_Invokes.RemoveAll(i => i.Key == (object)owner && (name == null || i.Value.Key == name));
		}

		static void TickInvokes()
		{
			foreach (var i in s_Invokes.ToArray())
			{
				if (Time.time < i.Value.Value || !s_Invokes.Remove(i)) continue;
				if (!i.Key.m_Destroyed) CallByName(i.Key, i.Value.Key, null);
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component lComponent = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) ActiveChanged(go, false);
				foreach (GameObject g in Subtree(go, true))
				{
					foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
				Transform lParent = go.transform.parent;
				if (lParent != null) lParent.m_Children.Remove(go.transform);
			}
			else if (lComponent is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (lComponent != null)
			{
				MonoBehaviour mb = lComponent as MonoBehaviour;
				if (mb != null) SetOnEnable(mb, false);
				DestroyComponent(lComponent);
				lComponent.gameObject.m_Components.Remove(lComponent);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject lSource = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (lSource == null) return original.CloneAsset();
			Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
			GameObject lClone;
			bool lWasAsset = s_BuildingAsset;
			s_BuildingAsset = false;
			s_Suspend++;
			try
			{
				lClone = CloneTree(lSource, null, lMap);
				lClone.transform.position = lSource.transform.position;
				lClone.transform.rotation = lSource.transform.rotation;
				lClone.name = lSource.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> p in lMap)
					if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, lMap);
			}
			finally
			{
				s_Suspend--;
				s_BuildingAsset = lWasAsset;
			}
			if (s_Suspend == 0 && lClone.activeInHierarchy) ActiveChanged(lClone, true);
			return lMap[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.transform.SetParent(parent, false);
			go.transform.m_LocalPosition = src.transform.m_LocalPosition;
			go.transform.m_LocalRotation = src.transform.m_LocalRotation;
			go.transform.m_LocalScale = src.transform.m_LocalScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component lCopy = AddComponent(go, c.GetType());
				if (c is Behaviour) ((Behaviour)lCopy).m_Enabled = ((Behaviour)c).m_Enabled;
				if (c is Collider) ((Collider)lCopy).m_Enabled = ((Collider)c).m_Enabled;
				map[c] = lCopy;
			}
			foreach (Transform child in src.transform.m_Children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		/// <summary>The fields Unity serialises: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> lFields;
			if (s_Fields.TryGetValue(type, out lFields)) return lFields;
			lFields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) lFields.Add(f);
				}
			}
			s_Fields[type] = lFields;
			return lFields;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object lValue = DeepCopy(f.GetValue(src), map);
				if (lValue != s_NotCopied) f.SetValue(dst, lValue);
			}
		}

		static object DeepCopy(object value, Dictionary<Object, Object> map)
		{
			// A null stays null in the clone here; Unity cannot store null in a field of a
			// [Serializable] class, so its clone gets a new instance instead.
			if (value == null) return null;
			Object lObject = value as Object;
			if (!ReferenceEquals(lObject, null))
			{
				Object lMapped;
				return map.TryGetValue(lObject, out lMapped) ? lMapped : lObject;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			Array lArray = value as Array;
			if (lArray != null)
			{
				Array lCopy = Array.CreateInstance(t.GetElementType(), lArray.Length);
				for (int i = 0; i < lArray.Length; i++) lCopy.SetValue(DeepCopy(lArray.GetValue(i), map), i);
				return lCopy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)value) lList.Add(DeepCopy(e, map));
				return lList;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object lCopy = Activator.CreateInstance(t, true);
				CopyFields(value, lCopy, map);
				return lCopy;
			}
			return s_NotCopied;
		}

		// ---- the frame ----

		internal static void RunFrame(float dt)
		{
			Action lNext = s_NextFrame;
			s_NextFrame = null;
			if (lNext != null) lNext();
			Time.BeginFrame(dt);
			Input.BeginFrame();
			RunStarts();
			// FixedUpdate is sent exactly once per frame here, whatever the frame time; Unity
			// sends it zero or more times per frame, one for each fixed timestep that has passed.
			Each("FixedUpdate");
			Each("Update");
			TickCoroutines();
			TickInvokes();
			TickAnimations();
			Each("LateUpdate");
			Camera.RenderAll();
			// This frame loop runs OnGUI only in a Repaint pass; Unity also sends a Layout event
			// and an event for each input, so OnGUI runs several times per frame.
			GuiPass(EventType.Repaint);
			s_EndOfFrame = true;
			TickCoroutines();
			s_EndOfFrame = false;
			// Destroys whose delay has run out happen here, after the cameras and the OnGUI pass.
			// An object destroyed this frame therefore still gets OnPreCull, OnWillRenderObject
			// and OnGUI, unlike in Unity, which always destroys such objects before rendering.
			foreach (var d in s_PendingDestroy.ToArray())
				if (Time.time >= d.Value && s_PendingDestroy.Remove(d)) DestroyNow(d.Key);
			Input.EndFrame();
		}

		/// <summary>As Unity does between Update and LateUpdate: the legacy animations advance by the scaled frame time.</summary>
		static void TickAnimations()
		{
			s_Animations.RemoveAll(a => a.m_Destroyed);
			foreach (Animation a in s_Animations.ToArray())
				if (a.m_Enabled && a.gameObject.activeInHierarchy) a.Tick(Time.deltaTime);
		}

		static void RunStarts()
		{
			bool lStarted = true;
			while (lStarted)
			{
				lStarted = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					lStarted = true;
					CallMessage(mb, "Start", null);
				}
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) CallMessage(mb, message, null);
		}

		internal static void GuiPass(EventType type)
		{
			Event.current.type = type;
			GUI.BeginPass(type == EventType.Repaint);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				MethodInfo lOnGui = FindMethod(mb.GetType(), "OnGUI");
				if (mb.m_Destroyed || !mb.isActiveAndEnabled || lOnGui == null) continue;
				GUI.BeginCall();
				Call(mb, lOnGui, null);
			}
			GUI.EndPass();
		}
	}
}
