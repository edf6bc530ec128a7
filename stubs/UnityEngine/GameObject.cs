// Stand-in for the Unity engine's GameObject: components, activation, messages and copying of a hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Cube = 3 }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		bool _activeSelf = true;

		/// <summary>
		/// Any int is accepted as a layer here, while Unity logs an error for a value outside 0 to
		/// 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is kept as a tag here, while Unity throws when a tag not defined in the
		/// project is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			AddComponentInternal(new Transform());
		}

		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (Type t in types)
				AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return _activeSelf && !_destroyed && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// The primitive gets an empty mesh and no collider here, while Unity gives the shape's
			// built-in mesh and a matching collider.
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		public void SetActive(bool value)
		{
			if (value == _activeSelf)
				return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy)
				PropagateActive(activeInHierarchy);
		}

		internal void PropagateActive(bool nowActive)
		{
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null)
					continue;
				if (nowActive)
					b.Activate();
				else
					b.Deactivate();
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject._activeSelf)
					child.gameObject.PropagateActive(nowActive);
		}

		internal Component AddComponentInternal(Component c)
		{
			// Serialized string fields start empty, never null, as the engine's serializer gives them.
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType == typeof(string) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && f.GetValue(c) == null)
						f.SetValue(c, "");
			c.gameObject = this;
			components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null && activeInHierarchy)
				b.Activate();
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.requiredType) == null)
					AddComponent(req.requiredType);
			return AddComponentInternal((Component)Activator.CreateInstance(type, true));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c._destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c._destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T && !c._destroyed)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c._destroyed)
					into.Add(c);
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(type, includeInactive, into);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c._destroyed)
					received |= Messages.Invoke(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
				return;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && wasActive)
					b.Deactivate();
			}
			foreach (Component c in components.ToArray())
				c.SendDestroy();
			if (transform.parent != null)
				transform.parent.children.Remove(transform);
			_destroyed = true;
			all.Remove(this);
		}

		internal GameObject CloneHierarchy()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(map, null);
			copy.name = name + "(Clone)";
			foreach (Object o in map.Values)
			{
				Component c = o as Component;
				if (c != null)
					RemapFields(c, map);
			}
			if (copy.activeInHierarchy)
				copy.PropagateActive(true);
			return copy;
		}

		GameObject CopyTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = (GameObject)CloneShallow();
			copy.components = new List<Component>();
			map[this] = copy;
			all.Add(copy);
			foreach (Component c in components)
			{
				Component cc = (Component)c.CloneShallow();
				cc.gameObject = copy;
				if (cc is Behaviour)
					((Behaviour)cc).ResetLifecycle();
				copy.components.Add(cc);
				map[c] = cc;
			}
			Transform t = copy.transform;
			t.children = new List<Transform>();
			t.SetParentRaw(parent);
			foreach (Transform child in transform.children)
				child.gameObject.CopyTree(map, t);
			return copy;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Name == "_parent" || f.Name == "children")
						continue;
					object v = f.GetValue(c);
					Object o = v as Object;
					Object mapped;
					if (o != null && map.TryGetValue(o, out mapped))
						f.SetValue(c, mapped);
					else if (v is Object[] && f.FieldType.IsArray)
					{
						Array arr = (Array)((Array)v).Clone();
						for (int i = 0; i < arr.Length; i++)
						{
							Object e = arr.GetValue(i) as Object;
							if (e != null && map.TryGetValue(e, out mapped))
								arr.SetValue(mapped, i);
						}
						f.SetValue(c, arr);
					}
				}
			}
		}
	}

	static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!cache.TryGetValue(type, out byName))
				cache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!byName.TryGetValue(name, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract)
						{
							m = mi;
							break;
						}
				byName[name] = m;
			}
			return m;
		}

		internal static bool Invoke(object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			try
			{
				object result = m.Invoke(target, args);
				if (result is System.Collections.IEnumerator && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}
}
