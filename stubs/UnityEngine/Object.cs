// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		string pName;
		internal bool destroyed;
		public virtual string name { get { return pName; } set { pName = value; } }
		internal virtual bool Dead { get { return destroyed; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.Dead, bn = (object)b == null || b.Dead;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Instantiate(original, position, rotation); }
		public static void Destroy(Object o) { Host.destroys.Add(o); }
		public static void DontDestroyOnLoad(Object o) {
			GameObject g = o as GameObject ?? ((Component)o).gameObject;
			g.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool keep;
		public bool active = true;
		public Transform transform;
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			return components.Find(c => {
				for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return true;
				return false;
			});
		}
		public T GetComponentInChildren<T>() where T : Component {
			T[] all = (T[])GetComponentsInChildren(typeof(T), false);
			return all.Length > 0 ? all[0] : null;
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			List<Component> found = new List<Component>();
			Collect(transform, type, includeInactive, found);
			Component[] result = (Component[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}
		static void Collect(Transform t, Type type, bool inactive, List<Component> found) {
			if (!inactive && !t.gameObject.active) return;
			foreach (Component c in t.gameObject.components) if (type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in t.children) Collect(child, type, inactive, found);
		}

		public static GameObject Find(string name) {
			return Host.objects.Find(g => g.active && g.name == name);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal override bool Dead { get { return destroyed || gameObject.destroyed; } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		// Called on a copy made by Instantiate once its fields are set, for state that a copy must not share.
		internal virtual void Copied() { }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		internal List<IEnumerator> routines = new List<IEnumerator>();

		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) routines.Add(routine);
		}
	}

	public enum Space { Self }

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform pParent;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return pParent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				SetParent(value);
				position = p;
				rotation = r;
			}
		}
		internal void SetParent(Transform t) {
			if (pParent != null) pParent.children.Remove(this);
			pParent = t;
			if (t != null) t.children.Add(this);
		}
		public Transform root { get { return pParent == null ? this : pParent.root; } }
		internal Vector3 lossyScale { get { return pParent == null ? localScale : Vector3.Scale(pParent.lossyScale, localScale); } }

		public Vector3 position {
			get { return pParent == null ? localPosition : pParent.position + pParent.rotation * Vector3.Scale(pParent.lossyScale, localPosition); }
			set {
				if (pParent == null) { localPosition = value; return; }
				Vector3 l = Quaternion.Inverse(pParent.rotation) * (value - pParent.position), s = pParent.lossyScale;
				localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
			}
		}
		public Quaternion rotation {
			get { return pParent == null ? localRotation : pParent.rotation * localRotation; }
			set { localRotation = pParent == null ? value : Quaternion.Inverse(pParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform Find(string name) { return children.Find(c => c.name == name); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void Rotate(Vector3 euler, Space relativeTo) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
	}
}
