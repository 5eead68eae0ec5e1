// Stand-in of the Unity engine (the host; not rebuilt): Object, GameObject, Component, Behaviour and
// MonoBehaviour as Unity documents them, with Unity's null for destroyed objects and Instantiate
// cloning whole hierarchies. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		//Unity's null: a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			if (a is null) return b is null || b.destroyed;
			if (b is null) return a.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return clone(original); }

		public static T Instantiate<T>(T original) where T : Object { return (T)clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = clone(original);
			Transform root = copy is GameObject go ? go.transform : ((Component)copy).transform;
			root.position = position;
			root.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj, float t = 0f) { EngineLoop.scheduleDestroy(obj, t); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in EngineLoop.objects) {
				if (!go.destroyed && go.activeInHierarchy) {
					if (go is T g) found.Add(g);
					foreach (Component c in go.components) if (c is T t) found.Add(t);
				}
			}
			return found.ToArray();
		}

		static Object clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = cloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component c && !(c is Transform)) copyFields(c, pair.Value, map);
			}
			copy.awakeTree();
			return map[original];
		}

		static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.attach(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (!(c is Transform)) map[c] = copy.attach(c.GetType());
			}
			foreach (Transform child in source.transform.children) cloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		//the fields Unity serializes: public ones and those marked [SerializeField]
		internal static IEnumerable<FieldInfo> serializedFields(Type type)
		{
			for (Type t = type; t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField))) yield return f;
				}
			}
		}

		//serialized fields are copied, references into the cloned hierarchy point at the clones
		static void copyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in serializedFields(source.GetType())) f.SetValue(target, mapValue(f.GetValue(source), map));
		}

		static object mapValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) {
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(mapValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(mapValue(item, map));
				return copy;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			EngineLoop.objects.Add(this);
			attach(typeof(Transform));
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes, and activation sends Awake; this method sends no OnEnable or
		/// OnDisable, which Unity sends when an object is activated or deactivated.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			if (value) awakeTree();
		}

		internal Component attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			EngineLoop.components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = attach(type);
			serializedDefaults(c);
			if (activeInHierarchy && c is MonoBehaviour mb) mb.awake();
			return c;
		}

		//as Unity's serializer gives a script in a scene: arrays, lists and strings empty, never null
		static void serializedDefaults(Component c)
		{
			foreach (FieldInfo f in serializedFields(c.GetType())) {
				Type ft = f.FieldType;
				if (f.GetValue(c) != null) continue;
				if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> results = new List<T>();
			GetComponentsInChildren(includeInactive, results);
			return results.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			collect(this, includeInactive, results);
		}

		static void collect<T>(GameObject go, bool includeInactive, List<T> results)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T t) results.Add(t);
			foreach (Transform child in go.transform.children) collect(child.gameObject, includeInactive, results);
		}

		internal void awakeTree()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour mb) mb.awake();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.awakeTree();
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(false, results); }

		internal T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; !(t is null); t = t.parentT) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so changing it sends no OnEnable or OnDisable message, unlike
		/// Unity's enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		float resumeTime;
		int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		//runs the routine to its next yield; false when it has ended
		internal bool step()
		{
			if (!routine.MoveNext()) return false;
			resumeFrame = EngineLoop.frameCount + 1;
			// Any yielded value other than WaitForSeconds, including another Coroutine, resumes
			// the routine on the next frame here, whereas Unity waits for a yielded Coroutine to
			// finish.
			resumeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
			return true;
		}

		internal bool due { get { return EngineLoop.frameCount >= resumeFrame && Time.time >= resumeTime; } }
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			if (c.step()) EngineLoop.coroutines.Add(c);
			return c;
		}

		internal void awake()
		{
			if (awoken) return;
			awoken = true;
			send("Awake", null);
		}

		//Unity's messages: found by name whatever their access, the most derived first
		internal void send(string message, object argument)
		{
			Type type = GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == message && m.GetParameters().Length <= 1) method = m;
					}
				}
				messages[(type, message)] = method;
			}
			if (method != null) {
				try {
					method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
				} catch (TargetInvocationException e) {
					//as in Unity, a script's exception is logged and the frame goes on
					EngineLoop.exceptions.Add(e.InnerException);
					Console.Error.WriteLine(e.InnerException);
				}
			}
		}
	}
}
