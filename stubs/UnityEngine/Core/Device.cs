// Stand-in for Unity's device classes: Screen (a 1080 x 1920 portrait phone), Input (no touches, no mouse,
// no keys: Touch, TouchPhase, KeyCode), Handheld (a movie plays as ended), SystemInfo (deviceUniqueIdentifier
// kept in a file in persistentDataPath, so it is stable for a data folder) and AndroidJavaClass/AndroidJavaObject
// (no Java here: calls do nothing and return default values, an AndroidJavaObject for an object).
using System;
using System.IO;

namespace UnityEngine
{
	public class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static bool anyKey
		{
			get { return false; }
		}

		public static string inputString
		{
			get { return ""; }
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}

	public class Handheld
	{
		// no video device: the movie has played to its end when the call returns
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}
	}

	public sealed class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Android Phone"; }
		}

		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		static T Default<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("");
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Default<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Default<T>();
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
