// Stand-in of the Unity engine (the host; not rebuilt): time, log, touches, screen, camera, sound,
// animator, renderer, mesh, the Social API, scene loading, and EngineLoop, the stand-in's own call
// that plays the Unity player's frame (not a Unity API).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + message); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public float pressure;
	}

	public static class Input
	{
		public static int touchCount { get { return EngineLoop.touches.Count; } }

		public static Touch GetTouch(int index) { return EngineLoop.touches[index]; }
	}

	public static class Screen
	{
		/// <summary>
		/// Plain writable fields, set by GameScene.register. In Unity these are read-only
		/// properties that report the device's screen.
		/// </summary>
		public static int width;
		public static int height;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
	}

	public static class Social
	{
		//what the game reported: achievement id and progress
		public static readonly List<KeyValuePair<string, double>> reported = new List<KeyValuePair<string, double>>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reported.Add(new KeyValuePair<string, double>(achievementID, progress));
			// Records the report and always calls back with true, immediately. In Unity the
			// platform's service answers, and the callback can receive false.
			if (callback != null) callback(true);
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		bool playing;

		public bool isPlaying { get { return playing; } }

		/// <summary>
		/// isPlaying becomes true whenever a clip is set and never ends by itself. In Unity, a clip
		/// that does not loop stops when it finishes.
		/// </summary>
		public void Play() { playing = clip != null; }

		public void Stop() { playing = false; }

		/// <summary>
		/// Empty: nothing plays. In Unity, PlayOneShot plays the clip once on this source.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot) { }
	}

	public class Animator : Behaviour
	{
		string state;

		/// <summary>
		/// Only stores the state name, whereas Unity's Animator.Play switches the animation state.
		/// </summary>
		public void Play(string stateName) { state = stateName; }

		public void Stop() { state = null; }
	}

	public class Material
	{
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			if (propertyName == "_MainTex") mainTextureOffset = offset;
		}
	}

	public class Renderer : Component
	{
		Material instance;

		public Material material { get { return instance ?? (instance = new Material()); } set { instance = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
		public Vector3[] normals;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int sceneIndex;
		internal float elapsed, activation;

		public float progress { get; internal set; }
	}

	//the Unity player's part that the stand-in plays: scenes, frames, pauses and touches
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		public static readonly List<Touch> touches = new List<Touch>();
		//the scripts' exceptions, logged as Unity's console shows them
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static int frameCount { get; private set; }

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		//closes the open scene (its objects destroyed) and builds the one at that index
		public static void LoadScene(int index)
		{
			closeScene();
			scenes[index]();
		}

		static void closeScene()
		{
			foreach (GameObject go in objects.ToArray()) destroyNow(go);
			coroutines.Clear();
			destroys.Clear();
		}

		internal static AsyncOperation loadAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { sceneIndex = index };
			loading.Add(op);
			return op;
		}

		//one frame of dt seconds: physics and its messages, Start, Update, coroutines, LateUpdate, destroys
		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			frameCount++;
			Physics.step(dt);
			MonoBehaviour[] behaviours = live();
			foreach (MonoBehaviour mb in behaviours) {
				if (!mb.started && running(mb)) {
					mb.started = true;
					mb.send("Start", null);
				}
			}
			foreach (MonoBehaviour mb in behaviours) if (mb.started && running(mb)) mb.send("Update", null);
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(c);
				} else if (c.due && !c.step()) {
					coroutines.Remove(c);
				}
			}
			foreach (MonoBehaviour mb in live()) if (mb.started && running(mb)) mb.send("LateUpdate", null);
			foreach (KeyValuePair<Object, float> d in destroys.ToArray()) {
				if (d.Value <= Time.time) {
					destroys.Remove(d);
					destroyNow(d.Key);
				}
			}
			components.RemoveAll(c => c.destroyed);
			objects.RemoveAll(go => go.destroyed);
			foreach (AsyncOperation op in loading.ToArray()) {
				op.elapsed += dt;
				op.progress = Math.Min(0.9f, op.elapsed * 1.5f);
				if (op.progress >= 0.9f && (op.activation += dt) >= 1f) {
					loading.Remove(op);
					LoadScene(op.sceneIndex);
					op.progress = 1f;
				}
			}
		}

		//OnApplicationPause(paused) to every active script
		public static void SendPause(bool paused)
		{
			foreach (MonoBehaviour mb in live()) if (mb.gameObject.activeInHierarchy) mb.send("OnApplicationPause", paused);
		}

		//a fresh player: no objects, time 0, no touches, every layer colliding
		public static void Reset()
		{
			closeScene();
			objects.Clear();
			components.Clear();
			loading.Clear();
			touches.Clear();
			exceptions.Clear();
			Social.reported.Clear();
			Physics.reset();
			Time.time = 0;
			frameCount = 0;
		}

		static MonoBehaviour[] live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Component c in components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			return list.ToArray();
		}

		static bool running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		internal static void scheduleDestroy(Object obj, float delay)
		{
			if (!(obj is null)) destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void destroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.gameObject);
				go.transform.attach(null);
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			} else if (obj is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		//progress rises to 0.9 over frames, stays there while the scene activates, then the scene opens
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineLoop.loadAsync(sceneBuildIndex); }
	}
}
