// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's null rules
// (a destroyed object compares equal to null and converts to false), Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;

		readonly int m_instanceId = --s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			// A destroyed object still gives and takes its name in this stub, where Unity throws a
			// MissingReferenceException on any use of it after it is destroyed.
			get { return m_name; }
			set { m_name = value; }
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return Same(this, (Object)other);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_destroyed;
		}

		static bool Same(Object a, Object b)
		{
			bool aNull = !IsAlive(a);
			bool bNull = !IsAlive(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return Same(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !Same(a, b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		// Instantiate

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		// Destroy

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
				return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj))
				return;
			// allowDestroyingAssets is ignored in this stub: any live object, asset or not, is
			// destroyed at once, whereas Unity refuses to destroy an asset unless it is true.
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.MarkDontDestroyOnLoad(target);
		}

		// Find

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}
	}
}
