// Stands in for UnityEngine.Object and GameObject: Unity-null, Instantiate (tree clone), Destroy, Find, components, messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		/// <summary>
		/// The identity hash code stands in for the ID here, and two live objects can share one,
		/// unlike Unity, which gives each object its own ID.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return GetInstanceID(); }

		// A destroyed object compares equal to null and is false.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		// Assets (textures, materials...) are copied plainly; GameObjects and components clone their tree.
		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.toDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + t)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = (target as GameObject ?? (target as Component)?.gameObject)?.transform;
			while (t && t.parent) t = t.parent;
			if (t) t.gameObject.keep = true;
		}

		// Only objects active in the hierarchy are found.
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.ActiveObjects(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return new List<Object>(Engine.ActiveObjects(typeof(T))).ConvertAll(o => (T)o).ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.ActiveObjects(type)).ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, live, keep, asset;
		Transform t;

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			t = new Transform();
			Attach(t);
			Engine.objects.Add(this);
			Engine.Refresh(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type c in components) AddComponent(c);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && (t.parentT == null || t.parentT.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			c.OnAttach();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			if (componentType == typeof(RectTransform)) return MakeRect();
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		// A RectTransform takes the place of the plain Transform.
		internal RectTransform MakeRect()
		{
			if (t is RectTransform rt) return rt;
			rt = new RectTransform();
			rt.go = this;
			rt.localRot = t.localRot;
			rt.localScl = t.localScl;
			rt.parentT = t.parentT;
			rt.LocalPos = t.localPos;
			if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(t)] = rt;
			rt.children.AddRange(t.children);
			foreach (Transform child in rt.children) child.parentT = rt;
			components[components.IndexOf(t)] = rt;
			t.destroyed = true;
			t = rt;
			return rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray(); }
		public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in t.children) child.gameObject.Collect(found, includeInactive);
		}

		// Calls the method of that name on every MonoBehaviour here, whatever its access.
		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform p = t; p != null; p = p.parentT) any |= Engine.Send(p.gameObject, methodName, value, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			int slash = name.IndexOf('/', Math.Min(1, name.Length));
			if (slash > 0)
			{
				GameObject root = Find(name.Substring(0, slash).TrimStart('/'));
				Transform found = root ? root.transform.Find(name.Substring(slash + 1)) : null;
				return found && found.gameObject.activeInHierarchy ? found.gameObject : null;
			}
			return Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
		}
	}
}
