// Stand-in for the KHD Flurry analytics plugin (namespace KHD): no analytics service, so each
// event is logged with its parameters.
using System.Collections.Generic;
using UnityEngine;

namespace KHD
{
	public class FlurryAnalytics : MonoBehaviour
	{
		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			Debug.Log("Flurry event " + eventName + " {" + string.Join(", ", pairs) + "}");
		}
	}

	/// <summary>
	/// The single T of the running game: made on first use on its own object, which survives
	/// scene loads.
	/// </summary>
	public static class SingletonCrossSceneAutoCreate<T> where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject holder = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(holder);
					instance = holder.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}
