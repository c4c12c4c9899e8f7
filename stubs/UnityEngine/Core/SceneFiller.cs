// Part of the Unity engine stand-in (not Unity's surface). No scene files are here, so after a scene's builder
// has run, this fills each component's null serialized fields the way a loaded scene holds them: a field of a
// script type gets the scene's component of that type, else a new child object carrying one; a field of one of
// the engine's own component types (Text, Button, RectTransform...) a new child object carrying one; a GameObject
// field a new child object; a string ""; a list or array an empty one; a [Serializable] class or a ScriptableObject
// of the game a new instance. New components are filled the same way, to a limited depth. Values that the
// builder set are kept. Resources' placeholder prefabs are filled the same way, without the scene look-up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneFiller
	{
		const int MaxDepth = 4;

		sealed class Work
		{
			internal object target;
			internal GameObject owner;
			internal int depth;
		}

		sealed class Filling
		{
			internal List<GameObject> roots;
			internal bool shareInScene;
			internal readonly Queue<Work> queue = new Queue<Work>();
			internal readonly HashSet<object> seen = new HashSet<object>();
			internal readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
		}

		internal static void FillScene(Engine.SceneData scene)
		{
			Fill(scene.roots, true);
		}

		internal static void FillPrefab(GameObject root)
		{
			Fill(new List<GameObject> { root }, false);
		}

		static void Fill(List<GameObject> roots, bool shareInScene)
		{
			Filling f = new Filling { roots = roots, shareInScene = shareInScene };
			foreach (GameObject root in roots.ToArray())
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
					f.queue.Enqueue(new Work { target = c, owner = c.gameObject, depth = 0 });
			while (f.queue.Count > 0)
			{
				Work w = f.queue.Dequeue();
				if (f.seen.Add(w.target))
					FillFields(f, w);
			}
		}

		static void FillFields(Filling f, Work w)
		{
			if (w.target is Transform)
				return;
			foreach (FieldInfo field in SerializationRules.Fields(w.target.GetType()))
			{
				object value = field.GetValue(w.target);
				if (value is Object ? (Object)value : value != null)
				{
					// a [Serializable] value that is there already still has its own fields filled
					if (!(value is Object) && SerializationRules.IsSerializableClass(value.GetType()) && w.depth < MaxDepth)
						f.queue.Enqueue(new Work { target = value, owner = w.owner, depth = w.depth + 1 });
					continue;
				}
				object made = Make(f, field.FieldType, field.Name, w);
				if (made != null)
					field.SetValue(w.target, made);
			}
		}

		static object Make(Filling f, Type type, string name, Work w)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (w.depth >= MaxDepth)
				return null;
			if (type == typeof(GameObject))
				return NewChild(w.owner, name);
			if (typeof(Component).IsAssignableFrom(type))
				return MakeComponent(f, type, name, w);
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (SerializationRules.IsStubType(type) || type.IsAbstract)
					return null;
				ScriptableObject so;
				if (!f.assets.TryGetValue(type, out so))
				{
					so = ScriptableObject.CreateInstance(type);
					so.name = type.Name;
					f.assets[type] = so;
					f.queue.Enqueue(new Work { target = so, owner = w.owner, depth = w.depth + 1 });
				}
				return so;
			}
			if (!typeof(Object).IsAssignableFrom(type) && SerializationRules.IsSerializableClass(type))
			{
				object value = SerializationRules.NewInstance(type);
				f.queue.Enqueue(new Work { target = value, owner = w.owner, depth = w.depth + 1 });
				return value;
			}
			return null;
		}

		static Component MakeComponent(Filling f, Type type, string name, Work w)
		{
			bool engineType = SerializationRules.IsStubType(type);
			if (f.shareInScene && !engineType)
			{
				foreach (GameObject root in f.roots.ToArray())
				{
					Component found = root.GetComponentInChildren(type, true);
					if ((object)found != null)
						return found;
				}
			}
			if (type.IsAbstract || type.IsInterface)
				return null;
			GameObject child = NewChild(w.owner, name);
			Component c;
			if (type == typeof(Transform))
				c = child.transform;
			else
				c = child.AddComponent(type);
			f.queue.Enqueue(new Work { target = c, owner = child, depth = w.depth + 1 });
			return c;
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject child = new GameObject(name);
			if (owner.transform is RectTransform)
				child.AddComponent(typeof(RectTransform));
			child.transform.SetParent(owner.transform, false);
			return child;
		}
	}
}
