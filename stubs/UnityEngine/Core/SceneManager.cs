// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): loads and unloads the
// scenes that the host registers with Engine.RegisterScene; loads and unloads happen at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly Engine.SceneData m_data;

		internal Scene(Engine.SceneData data)
		{
			m_data = data;
		}

		public string name
		{
			get { return m_data != null ? m_data.name : null; }
		}

		public bool isLoaded
		{
			get { return m_data != null && m_data.isLoaded; }
		}

		public bool IsValid()
		{
			return m_data != null;
		}

		public bool Equals(Scene other)
		{
			return ReferenceEquals(m_data, other.m_data);
		}

		public override bool Equals(object other)
		{
			return other is Scene && Equals((Scene)other);
		}

		public override int GetHashCode()
		{
			return m_data != null ? m_data.handle : 0;
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return !a.Equals(b);
		}
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount
		{
			get { return Engine.s_loaded.Count; }
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= Engine.s_loaded.Count)
				throw new ArgumentException("Invalid scene index " + index);
			return new Scene(Engine.s_loaded[index]);
		}

		/// <summary>
		/// Private in this stub, unlike Unity's public SceneManager.GetSceneByName; as in Unity, a
		/// name that is not loaded gives an invalid Scene.
		/// </summary>
		static Scene GetSceneByName(string name)
		{
			foreach (Engine.SceneData data in Engine.s_loaded)
				if (data.name == name)
					return new Scene(data);
			return new Scene(null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Engine.IsRegistered(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			AsyncOperation operation = new AsyncOperation();
			Engine.QueueLoad(sceneName, mode, operation);
			return operation;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.IsValid() || !scene.isLoaded)
			{
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			AsyncOperation operation = new AsyncOperation();
			Engine.QueueUnload(scene.m_data, operation);
			return operation;
		}

		internal static void ClearHandlers()
		{
			sceneLoaded = null;
		}

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			Action<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
				Engine.Guard(() => handler(scene, mode));
		}
	}
}
