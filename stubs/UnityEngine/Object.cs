// Stand-in for the Unity engine's Object: naming, destruction (deferred to the end of the frame), null-equality of destroyed objects, Instantiate and lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object
	{
		static int _nextId;
		int _id = ++_nextId;
		internal bool _destroyed;
		string _name;

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && _destroyed);
		}

		public override int GetHashCode()
		{
			return _id;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
				PlayerLoop.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				obj.DestroyNow();
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which marks the object to survive scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Clone(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		static Object Clone(Object original)
		{
			if (original is GameObject)
				return ((GameObject)original).CloneHierarchy();
			if (original is Component)
				return ((Component)original).gameObject.CloneHierarchy().GetComponent(original.GetType());
			Object copy = original.CloneShallow();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy._id = ++_nextId;
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindAll(type, false))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return TypedArray(type, FindAll(type, false));
		}

		/// <summary>
		/// Searches only GameObjects and their components, unlike Unity, which also returns assets
		/// such as materials and meshes.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return TypedArray(type, FindAll(type, true));
		}

		static Object[] TypedArray(Type type, List<Object> found)
		{
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		static List<Object> FindAll(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.all)
			{
				if (go._destroyed || (!includeInactive && !go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c._destroyed)
						found.Add(c);
			}
			return found;
		}
	}
}
