// Stand-in for Unity's UnityEngine.Resources, ResourceRequest, AssetBundle and AssetBundleCreateRequest.
// There is no art here, so a load gives a blank placeholder of the asked type: for a GameObject or a component
// a prefab-like object in no scene (with a RectTransform, and the component's serialized fields filled as a
// scene's are), for a Sprite or a Texture2D a blank one, for anything else a new blank instance (a
// ScriptableObject's lists empty). The same path gives the same placeholder. An asset bundle loads only from a
// file that exists; its assets are such placeholders too, but what a blank listing cannot describe (a prefab's
// parts) is built by the builder that the host registers for the asset's name (AssetBundle.RegisterAsset, not
// Unity's), as it builds the scenes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;

		public Object asset
		{
			get { return m_asset; }
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject go = Engine.NewAsset(name);
				go.AddComponent(typeof(RectTransform));
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
					return null;
				GameObject go = Engine.NewAsset(name);
				go.AddComponent(typeof(RectTransform));
				Component c = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
				SceneFiller.FillPrefab(go);
				return c;
			}
			if (type == typeof(Sprite))
			{
				Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
				sprite.name = name;
				return sprite;
			}
			if (type == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.name = name;
				return texture;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				// as a loaded asset holds them: its serialized lists and arrays empty, not missing
				foreach (System.Reflection.FieldInfo field in SerializationRules.Fields(type))
					if (field.GetValue(so) == null && SerializationRules.ElementType(field.FieldType) != null)
						field.SetValue(so, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
				return so;
			}
			if (type.IsAbstract)
				return null;
			Object o = (Object)SerializationRules.NewInstance(type);
			o.name = name;
			return o;
		}

		static string NameOf(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object found;
			if (s_loaded.TryGetValue(key, out found) && found)
				return found;
			found = Placeholder(NameOf(path), systemTypeInstance);
			s_loaded[key] = found;
			return found;
		}

		// a folder's assets are not known here: none
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return new T[0];
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			ResourceRequest request = new ResourceRequest();
			Engine.After(0f, () =>
			{
				request.m_asset = Load(path, typeof(T));
				request.Finish();
			});
			return request;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
				return;
			}
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_loaded))
				if (ReferenceEquals(pair.Value, assetToUnload))
					s_loaded.Remove(pair.Key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.After(0f, operation.Finish);
			return operation;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_bundle;

		public AssetBundle assetBundle
		{
			get { return m_bundle; }
		}
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_bundles = new List<AssetBundle>();
		static readonly Dictionary<string, Action<GameObject, string>> s_builders = new Dictionary<string, Action<GameObject, string>>();

		readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

		// No art: a bundle file here lists its blank assets, one "Type name" a line.
		string[] m_listed = new string[0];

		// NOT PART OF UNITY: build fills a bundle's GameObject asset of this name (given its blank placeholder and
		// the bundle's name) wherever a bundle's listing holds it
		public static void RegisterAsset(string name, Action<GameObject, string> build)
		{
			s_builders[name] = build;
		}

		internal static void UnloadAll()
		{
			s_bundles.Clear();
		}

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
		{
			return s_bundles.ToArray();
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			Engine.After(0f, () =>
			{
				if (File.Exists(path))
				{
					AssetBundle bundle = new AssetBundle();
					bundle.name = Path.GetFileName(path);
					bundle.m_listed = File.ReadAllLines(path);
					s_bundles.Add(bundle);
					request.m_bundle = bundle;
				}
				else
					Debug.LogError("Unable to open archive file: " + path);
				request.Finish();
			});
			return request;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return Array.Find(LoadAllAssets<T>(), asset => asset.name == name);
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets<Object>();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> assets = new List<T>();
			foreach (string line in m_listed)
			{
				string[] entry = line.Split(new[] { ' ' }, 2);
				Type type = entry.Length == 2 ? FindType(entry[0]) : null;
				if (type != null && typeof(T).IsAssignableFrom(type))
				{
					Object found;
					if (!m_assets.TryGetValue(entry[1], out found) || !found)
					{
						m_assets[entry[1]] = found = Resources.Placeholder(entry[1], type);
						Action<GameObject, string> build;
						if (found is GameObject && s_builders.TryGetValue(entry[1], out build))
						{
							build((GameObject)found, name);
							SceneFiller.FillPrefab((GameObject)found);
						}
					}
					assets.Add((T)found);
				}
			}
			return assets.ToArray();
		}

		static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type type in assembly.GetTypes())
					if (type.Name == name && typeof(Object).IsAssignableFrom(type))
						return type;
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_bundles.Remove(this);
			if (unloadAllLoadedObjects)
				foreach (Object o in m_assets.Values)
					Object.DestroyImmediate(o);
			m_assets.Clear();
			m_destroyed = true;
		}
	}
}
