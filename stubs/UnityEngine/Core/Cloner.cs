// Part of the Unity engine stand-in (not Unity's surface): what Object.Instantiate does. It copies a GameObject
// and all its children with their components; a script's serialized fields are copied (the stand-ins' own
// components copy all their fields), [Serializable] values and lists deeply, and references to objects or
// components inside the copied tree point to their copies, as in Unity. Awake/OnEnable run once the copy is placed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10;

		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}

		static readonly object Skip = new object();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
				source = ((Component)original).gameObject;
			if ((object)source == null)
				return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component)
					CopyComponent((Component)pair.Key, (Component)pair.Value, map);

			Transform t = copy.transform;
			if (position.HasValue)
			{
				t.localPosition = position.Value;
				t.localRotation = rotation.Value;
			}
			Engine.Place(copy, parent, worldPositionStays && !position.HasValue);
			if (position.HasValue && (object)parent != null)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			return (Object)map[original];
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)SerializationRules.NewInstance(original.GetType());
			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject)
			{
				Messages.Call(copy, "Awake");
				Messages.Call(copy, "OnEnable");
			}
			return copy;
		}

		// the objects and their components, not yet placed in a scene (so no message runs yet)
		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = Engine.NewDetached(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			if (source.transform is RectTransform)
				copy.AddComponent(typeof(RectTransform));
			map[source.transform] = copy.transform;
			if (!source.activeSelf)
				copy.SetActive(false);
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				Engine.Attach(copy, cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				Transform ct = childCopy.transform;
				ct.m_parent = copy.transform;
				copy.transform.m_children.Add(ct);
			}
			return copy;
		}

		static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
		{
			Transform st = source as Transform;
			if ((object)st != null)
			{
				Transform ct = (Transform)copy;
				ct.localPosition = st.localPosition;
				ct.localRotation = st.localRotation;
				ct.localScale = st.localScale;
				RectTransform sr = st as RectTransform;
				if ((object)sr != null)
				{
					RectTransform cr = (RectTransform)ct;
					cr.anchorMin = sr.anchorMin;
					cr.anchorMax = sr.anchorMax;
					cr.pivot = sr.pivot;
					cr.sizeDelta = sr.sizeDelta;
				}
				return;
			}
			Behaviour sb = source as Behaviour;
			if ((object)sb != null)
				((Behaviour)copy).enabled = sb.enabled;
			CopyFields(source, copy, map, 0);
		}

		static void CopyFields(object source, object copy, Dictionary<object, object> map, int depth)
		{
			Type type = source.GetType();
			List<FieldInfo> fields = SerializationRules.IsStubType(type) ? SerializationRules.AllFields(type) : SerializationRules.Fields(type);
			foreach (FieldInfo f in fields)
			{
				object value = CopyValue(f.GetValue(source), map, depth);
				if (!ReferenceEquals(value, Skip))
					f.SetValue(copy, value);
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
				return null;
			Type t = value.GetType();
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			// Struct values are kept as they are, so an object reference inside a struct still
			// points into the original tree, while Unity's Instantiate remaps such references to
			// the copies too.
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType)
				return value;
			if (value is Delegate)
				return Skip;
			if (depth >= MaxDepth)
				return value;
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object v = CopyValue(source.GetValue(i), map, depth + 1);
					copy.SetValue(ReferenceEquals(v, Skip) ? null : v, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
					return Skip;
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in source)
				{
					object v = CopyValue(item, map, depth + 1);
					copy.Add(ReferenceEquals(v, Skip) ? null : v);
				}
				return copy;
			}
			if (SerializationRules.IsSerializableClass(t))
			{
				object copy = SerializationRules.NewInstance(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
