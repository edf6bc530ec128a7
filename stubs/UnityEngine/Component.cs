// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: the life cycle (Awake, OnEnable, Start, OnDisable) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (this is Transform)
			{
				gameObject.DestroyNow();
				return;
			}
			Behaviour b = this as Behaviour;
			if (b != null && gameObject.activeInHierarchy)
				b.Deactivate();
			SendDestroy();
			gameObject.components.Remove(this);
		}

		internal void SendDestroy()
		{
			if (this is MonoBehaviour && ((MonoBehaviour)this).awoken)
				Messages.Invoke(this, "OnDestroy", null);
			_destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started, onEnabled;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (!awoken || !gameObject.activeInHierarchy)
					return;
				if (value)
					Enable();
				else
					Disable();
			}
		}

		internal void ResetLifecycle()
		{
			awoken = started = onEnabled = false;
		}

		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					PlayerLoop.Register(mb);
					Messages.Invoke(this, "Awake", null);
				}
				if (_destroyed || !gameObject.activeInHierarchy)
					return;
			}
			if (_enabled)
				Enable();
		}

		internal void Deactivate()
		{
			if (_enabled && awoken)
				Disable();
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null)
				mb.StopAllCoroutines();
		}

		void Enable()
		{
			if (onEnabled)
				return;
			onEnabled = true;
			if (this is MonoBehaviour)
				Messages.Invoke(this, "OnEnable", null);
		}

		void Disable()
		{
			if (!onEnabled)
				return;
			onEnabled = false;
			if (this is MonoBehaviour)
				Messages.Invoke(this, "OnDisable", null);
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal Coroutine child;
		internal object waitFor;
		internal int frame;
		internal float resumeTime;
		internal bool done, endOfFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Unlike Unity, which refuses to start a coroutine on an inactive object and logs an
		/// error, this stub starts it even there.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine };
			coroutines.Add(co);
			PlayerLoop.Step(this, co);
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in coroutines)
				if (co.routine == routine)
					co.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines)
				co.done = true;
			coroutines.Clear();
		}
	}
}
