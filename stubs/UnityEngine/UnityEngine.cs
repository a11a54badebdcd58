//Stand-in for the Unity engine: only the members that the game's scripts call, and the host's frame loop.
//No renderer, no scenes: a texture keeps its image's bytes, and FrameLoop.RunUntil plays the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		//nothing is unloaded in the stand-in
		public static void DontDestroyOnLoad(Object target) { }
	}

	public class Transform
	{
		public Transform parent;
	}

	public class GameObject : Object
	{
		public Transform transform = new Transform();

		public GameObject(string name) { this.name = name; }

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.name = name;
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		//runs the routine at once up to its first yield
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(routine);
			coroutine.Step();
			if (!coroutine.done)
				running.Add(coroutine);
			return coroutine;
		}

		//one frame: resumes each routine whose wait is over
		internal static void StepCoroutines()
		{
			foreach (Coroutine coroutine in running.ToArray())
				if (coroutine.Ready())
					coroutine.Step();
			running.RemoveAll(coroutine => coroutine.done);
		}
	}

	public sealed class Coroutine
	{
		readonly IEnumerator routine;
		internal bool done;
		Coroutine waitFor;
		float waitLeft;

		internal Coroutine(IEnumerator routine) { this.routine = routine; }

		internal bool Ready()
		{
			if (waitFor != null)
				return waitFor.done;
			waitLeft -= Time.deltaTime;
			return waitLeft <= 0;
		}

		//an exception is printed and ends this routine alone
		internal void Step()
		{
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				done = true;
			}
			if (done)
				return;
			waitFor = routine.Current as Coroutine;
			waitLeft = routine.Current is WaitForSeconds wait ? wait.seconds : 0;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	//the host's frame loop
	public static class FrameLoop
	{
		//runs frames until done() holds (true) or timeLimit seconds have passed (false)
		public static bool RunUntil(Func<bool> done, float timeLimit)
		{
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > timeLimit)
					return false;
				Thread.Sleep(16);
				double now = clock.Elapsed.TotalSeconds;
				Time.deltaTime = (float)(now - last);
				last = now;
				MonoBehaviour.StepCoroutines();
			}
			return true;
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		static string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-stand-in", "data");

		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		//a folder that exists
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(path); return path; }
			set { path = value; }
		}
	}

	//kept in a file under persistentDataPath, so that a second run sees what the first saved
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				string file = PrefsFile;
				if (loadedFrom != file)
				{
					loadedFrom = file;
					prefs = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Prefs.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) { Prefs[key] = value; }

		public static float GetFloat(string key, float defaultValue)
		{
			string value;
			return Prefs.TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture); }

		public static void Save() { File.WriteAllText(PrefsFile, JsonSerializer.Serialize(Prefs)); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	//loads Resources/<path>.txt from beside the program
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return new TextAsset { name = path, text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) } as T;
		}
	}
}
