// Stand-in for the Unity engine's object tree: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, position, rotation, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, position, rotation, parent); }

		public static void Destroy(Object o)
		{
			if (IsNull(o)) {
				return;
			}
			// A destroyed game object is cut from its parent, and it, every descendant and all
			// their components are flagged at once, so they compare equal to null straight away;
			// Unity holds destruction until after the current frame's update. A Transform reaches
			// the last branch and is flagged, where Unity refuses to destroy one and logs an
			// error.
			if (o is GameObject go) {
				go.transform.SetParent(null, false);
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components) {
						c.destroyed = true;
					}
				}
			} else if (o is Component c && !(o is Transform)) {
				Engine.doomed.Add(c);
			} else {
				o.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component c ? c.gameObject : o as GameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.Live().OfType<T>().FirstOrDefault();
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original is Component comp) {
				GameObject copy = (GameObject)Clone(comp.gameObject, position, rotation, parent);
				return copy.components[comp.gameObject.components.IndexOf(comp)];
			}
			if (!(original is GameObject go)) {
				return (Object)memberwiseClone.Invoke(original, null);
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(go, map);
			root.name = go.name + "(Clone)";
			foreach (object c in map.Values.ToList()) {
				if (c is Component && !(c is Transform)) {
					RemapFields(c, map);
				}
			}
			root.transform.SetParent(parent, false);
			if (position.HasValue) {
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			root.Register();
			return root;
		}

		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			var copy = new GameObject(go.name, false);
			copy.layer = go.layer;
			copy.tag = go.tag;
			copy.activeSelf = go.activeSelf;
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			foreach (Component c in go.components.Skip(1)) {
				// The copy takes every field of the original by a shallow member copy, private and
				// non-serialized ones included, where Unity's Instantiate carries over only
				// serialized fields. ResetState then clears per-instance state, which for
				// MonoBehaviour is its awoken and started flags, so the copy gets its own Awake.
				var cc = (Component)memberwiseClone.Invoke(c, null);
				cc.gameObject = copy;
				cc.ResetState();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in go.transform.children) {
				CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void RemapFields(object o, Dictionary<object, object> map)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					f.SetValue(o, Remap(f.GetValue(o), map));
				}
			}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (ReferenceEquals(v, null)) {
				return null;
			}
			if (map.TryGetValue(v, out object m)) {
				return m;
			}
			Type t = v.GetType();
			if (v is Object || v is string || t.IsValueType || v is Delegate) {
				return v;
			}
			if (v is Array a) {
				var copy = (Array)a.Clone();
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) {
					copy.SetValue(Remap(a.GetValue(i), map), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(t);
				map[v] = list;
				foreach (object e in (IList)v) {
					list.Add(Remap(e, map));
				}
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"))) {
				object copy = memberwiseClone.Invoke(v, null);
				map[v] = copy;
				RemapFields(copy, map);
				return copy;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool assetRoot;
		internal bool keepOnLoad;
		public int layer;
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; } = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (register) {
				Register();
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool asset { get { return assetRoot || transform.parent != null && transform.parent.gameObject.asset; } }

		internal void Register()
		{
			foreach (Transform t in GetComponentsInChildren<Transform>(true)) {
				foreach (Component c in t.gameObject.components) {
					Engine.Add(c);
				}
			}
			Awaken();
		}

		internal void Awaken()
		{
			foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) {
				if (!b.awoken && !b.gameObject.asset) {
					b.awoken = true;
					Engine.Call(b, "Awake");
				}
			}
		}

		/// <summary>
		/// Only Awake is run here, for scripts under this object that have not woken yet; Unity's
		/// SetActive also sends OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			if (activeInHierarchy) {
				Awaken();
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(r.requiredType) == null) {
					AddComponent(r.requiredType);
				}
			}
			Component c = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? (Component)Activator.CreateInstance(type, true)
				: (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.gameObject = this;
			components.Add(c);
			Engine.Add(c);
			if (c is MonoBehaviour b && activeInHierarchy && !asset) {
				b.awoken = true;
				Engine.Call(b, "Awake");
			}
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		/// <summary>
		/// Inactive objects are searched too, whereas Unity's form of this call without
		/// includeInactive returns only components on active game objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeSelf) {
				return;
			}
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (Transform child in t.children) {
				Collect(child, includeInactive, found);
			}
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) {
				Engine.Call(b, methodName, value == null ? new object[0] : new[] { value });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		internal virtual void ResetState() { }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool disabled;
		/// <summary>
		/// Setting enabled only flips the flag here; Unity also sends OnEnable or OnDisable when it
		/// changes.
		/// </summary>
		public bool enabled { get { return !disabled; } set { disabled = !value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal override void ResetState()
		{
			awoken = false;
			started = false;
		}

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 lossyScale { get { return Vector3.Scale(parentTransform == null ? Vector3.one : parentTransform.lossyScale, localScale); } }

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = p;
				rotation = r;
			}
		}

		/// <summary>
		/// Scale plays no part in either conversion here, whereas Unity's TransformPoint and
		/// InverseTransformPoint apply it. Because position and its setter go through these on the
		/// parent, a scaled parent does not scale its children's world positions here.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
		public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) {
				rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type requiredType;
		public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
	}

	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
}
