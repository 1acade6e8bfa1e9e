// Stands in for the Unity player loop: the host's frame loop, object lifecycle, messages, scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// What the start program and tests call to run the game.
	public static class Host
	{
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void Reset()
		{
			foreach (GameObject g in Engine.objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			Engine.objects.Clear();
			Engine.toDestroy.Clear();
			Engine.loads.Clear();
			Engine.deferred = 0;
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			SceneRegistry.Clear();
			Application.loadedLevel = 0;
			Application.loadedLevelName = string.Empty;
			Application.quitRequested = false;
			UnityEngine.EventSystems.EventSystem.current = null;
			exceptions.Clear();
		}

		public static void Frame()
		{
			Engine.inFrame = true;
			try
			{
				Time.Advance();
				Input.NextFrame();
				foreach (MonoBehaviour m in Engine.Behaviours())
					if (!m.started && m.enableNotified)
					{
						m.started = true;
						if (Engine.Call(m, "Start", null, false) is IEnumerator routine) Coroutines.Start(m, routine, null);
					}
				while (Time.fixedDeltaTime > 0 && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-7)
				{
					Time.fixedNow += Time.fixedDeltaTime;
					Time.inFixed = true;
					Engine.Each("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					Time.inFixed = false;
				}
				Engine.Each("Update");
				Coroutines.Step(false);
				Engine.Each("LateUpdate");
				Coroutines.Step(true);
				Engine.DestroyDue();
				Engine.LoadPending();
			}
			finally
			{
				Engine.inFrame = false;
				Time.inFixed = false;
			}
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		// Frames until that much unscaled time has passed.
		public static void Run(float seconds)
		{
			double end = Time.unscaledNow + seconds - 1e-6;
			while (Time.unscaledNow < end) Frame();
		}

		// Takes a tree out of the scene as a prefab asset (build it inactive or inside a scene builder):
		// no lifecycle, not found, kept over scene loads; Instantiate makes live, active copies.
		public static GameObject MakePrefab(GameObject root)
		{
			root.transform.SetParentRaw(null);
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.asset = true;
				Engine.objects.Remove(t.gameObject);
			}
			root.activeFlag = true;
			return root;
		}
	}

	internal static class Engine
	{
		internal class Load { internal int index; internal string name; internal bool additive; internal AsyncOperation op; internal double at; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
		internal static readonly List<Load> loads = new List<Load>();
		internal static int deferred;
		internal static bool inFrame;
		static readonly Dictionary<(Type, string), KeyValuePair<MethodInfo, Type>[]> methodCache = new Dictionary<(Type, string), KeyValuePair<MethodInfo, Type>[]>();

		internal static IEnumerable<Object> ActiveObjects(Type type)
		{
			foreach (GameObject g in objects)
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				if (g.live)
					foreach (Component c in g.components)
						if (c is MonoBehaviour m && m.enableNotified) list.Add(m);
			return list;
		}

		internal static void Each(string message)
		{
			foreach (MonoBehaviour m in Behaviours())
				if (m.started && m.enableNotified) Call(m, message, null, false);
		}

		// Activation: Awake once, OnEnable/OnDisable as the object comes and goes in the hierarchy.
		internal static void Refresh(GameObject go)
		{
			if (deferred > 0 || go.asset || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now != go.live)
			{
				go.live = now;
				foreach (Component c in go.components.ToArray())
				{
					if (go.live != now) break;
					if (now) Activate(c); else Deactivate(c, true);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		static void Activate(Component c)
		{
			if (c.destroyed || !(c is Behaviour b)) return;
			if (c is MonoBehaviour m && !m.awoken)
			{
				m.awoken = true;
				Call(m, "Awake", null, false);
			}
			if (b.isEnabled && b.go.live && !b.enableNotified && !b.destroyed)
			{
				b.enableNotified = true;
				b.EngineEnable();
				Call(b, "OnEnable", null, false);
			}
		}

		static void Deactivate(Component c, bool stopCoroutines)
		{
			if (c is Behaviour b && b.enableNotified)
			{
				b.enableNotified = false;
				b.EngineDisable();
				Call(b, "OnDisable", null, false);
			}
			if (stopCoroutines && c is MonoBehaviour m) Coroutines.Stop(m, r => true);
		}

		internal static void Added(Component c)
		{
			if (c.go.live) Activate(c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.go.live || b.destroyed) return;
			if (b.isEnabled) Activate(b); else Deactivate(b, false);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) Kill(c);
				g.destroyed = true;
				g.transform.SetParentRaw(null);
				objects.Remove(g);
			}
			else if (obj is Component c)
			{
				// Destroying a Transform does nothing here and logs nothing; Unity refuses it with
				// an error.
				if (c is Transform) return;
				Kill(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			Deactivate(c, true);
			if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null, false);
			c.destroyed = true;
		}

		internal static void DestroyDue()
		{
			KeyValuePair<Object, double>[] pending = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (KeyValuePair<Object, double> p in pending)
				if (p.Value > Time.now + 1e-9) toDestroy.Add(p); else DestroyNow(p.Key);
		}

		// Messages: a method of that name, any access; one taking the value, or none.
		static KeyValuePair<MethodInfo, Type>[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out KeyValuePair<MethodInfo, Type>[] found)) return found;
			List<KeyValuePair<MethodInfo, Type>> list = new List<KeyValuePair<MethodInfo, Type>>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && !m.IsGenericMethodDefinition && ps.Length <= 1) list.Add(new KeyValuePair<MethodInfo, Type>(m, ps.Length == 0 ? null : ps[0].ParameterType));
				}
			return methodCache[(type, name)] = list.ToArray();
		}

		internal static bool TryCall(Component target, string name, object value, bool hasValue, out object result)
		{
			KeyValuePair<MethodInfo, Type>? none = null, one = null;
			foreach (KeyValuePair<MethodInfo, Type> m in Methods(target.GetType(), name))
			{
				if (m.Value == null) none = none ?? m;
				else if (value == null ? !m.Value.IsValueType || !hasValue : m.Value.IsInstanceOfType(value)) one = one ?? m;
			}
			KeyValuePair<MethodInfo, Type>? chosen = hasValue ? one ?? none : none ?? one;
			result = null;
			if (chosen == null) return false;
			Type p = chosen.Value.Value;
			object[] args = p == null ? null : new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
			try { result = chosen.Value.Key.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		internal static object Call(Component target, string name, object value, bool hasValue)
		{
			TryCall(target, name, value, hasValue, out object result);
			return result;
		}

		internal static bool Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed) any |= TryCall(m, name, value, value != null, out object ignored);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}

		internal static void SendAll(string name, object value)
		{
			foreach (MonoBehaviour m in Behaviours()) TryCall(m, name, value, value != null, out object ignored);
		}

		// Instantiate: copies the tree, its serialized fields, with references into the tree pointed at the copies.
		internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			deferred++;
			try
			{
				root = CloneTree(source, map, null);
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				root.name = source.name + "(Clone)";
				Transform t = root.transform;
				if (parent != null) t.SetParentRaw(parent);
				else
				{
					t.LocalPos = source.transform.position;
					t.localRot = source.transform.rotation;
				}
				if (place)
				{
					t.position = position;
					t.rotation = rotation;
				}
			}
			finally { deferred--; }
			if (deferred == 0) Refresh(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, Transform parent)
		{
			GameObject go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
			go.activeFlag = source.activeFlag;
			map[source] = go;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				Component copy;
				if (c is Transform) copy = c is RectTransform ? go.MakeRect() : go.transform;
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
				}
				map[c] = copy;
			}
			if (parent != null) go.transform.SetParentRaw(parent);
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map, go.transform);
			return go;
		}

		static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
		{
			if (source is Transform st)
			{
				Transform ct = (Transform)copy;
				ct.localPos = st.localPos;
				ct.localRot = st.localRot;
				ct.localScl = st.localScl;
			}
			if (source is Behaviour sb) ((Behaviour)copy).isEnabled = sb.isEnabled;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == typeof(Object).Assembly || Serialized(f))
						f.SetValue(copy, CopyValue(f.GetValue(source), map));
		}

		// What Unity would serialize: public or [SerializeField] fields of serializable types.
		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsArray) return SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
			// Any value type counts here, as do arrays of arrays and lists of lists; Unity
			// serializes a custom struct only when it is marked Serializable, and it serializes no
			// nested array or list.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out object mapped) ? mapped : o;
				case UnityEngine.Events.UnityEventBase e:
					return e.Copy(map);
				case Array a:
					Array array = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType && a.Rank == 1)
						for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList l when value.GetType().IsGenericType:
					IList list = (IList)Activator.CreateInstance(value.GetType());
					foreach (object x in l) list.Add(CopyValue(x, map));
					return list;
				case IDictionary d:
					IDictionary dict = (IDictionary)Activator.CreateInstance(value.GetType());
					foreach (DictionaryEntry x in d) dict[x.Key] = CopyValue(x.Value, map);
					return dict;
				// A plain Serializable class instance is shared between original and copy here;
				// Unity serializes such a field by value, so the clone gets its own instance.
				default:
					return value;
			}
		}

		// Scenes: a load happens at the end of the frame (at once between frames), an asynchronous one
		// after AsyncLoadSeconds of unscaled time; a later load replaces one not yet done.
		internal const double AsyncLoadSeconds = 2;

		internal static void QueueLoad(int index, string name, bool additive, AsyncOperation op)
		{
			if (!additive) loads.RemoveAll(l => !l.additive);
			// An asynchronous load here always takes AsyncLoadSeconds of unscaled time; in Unity
			// the time depends on the scene's content.
			loads.Add(new Load { index = index, name = name, additive = additive, op = op, at = Time.unscaledNow + (op == null ? 0 : AsyncLoadSeconds) });
			if (!inFrame) LoadPending();
		}

		internal static void LoadPending()
		{
			for (Load l; (l = loads.Find(x => x.at <= Time.unscaledNow + 1e-9)) != null;)
			{
				loads.Remove(l);
				if (!SceneRegistry.TryGet(ref l.index, ref l.name, out Action build))
				{
					Debug.LogError("Scene '" + (l.name ?? l.index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
					continue;
				}
				if (!l.additive)
				{
					foreach (GameObject g in objects.ToArray())
						if (g.transform.parentT == null && !g.keep) DestroyNow(g);
					Application.loadedLevel = l.index;
					Application.loadedLevelName = l.name;
				}
				Build(build);
				if (l.op != null) l.op.isDone = true;
				if (!l.additive)
					foreach (MonoBehaviour m in Behaviours()) TryCall(m, "OnLevelWasLoaded", l.index, true, out object ignored);
			}
			DestroyDue();
		}

		// Objects built here get Awake/OnEnable only once the whole build is done, as in a scene.
		internal static void Build(Action build)
		{
			deferred++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { deferred--; }
			if (deferred == 0)
				foreach (GameObject g in objects.ToArray())
					if (g.transform.parentT == null) Refresh(g);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneRegistry
	{
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();

		public static void Register(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }

		internal static bool TryGet(ref int index, ref string name, out Action build)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in scenes)
				if (name == null ? s.Key == index : s.Value.Key == name)
				{
					index = s.Key;
					name = s.Value.Key;
					build = s.Value.Value;
					return true;
				}
			build = null;
			return false;
		}

		internal static void Clear() { scenes.Clear(); }
	}
}
