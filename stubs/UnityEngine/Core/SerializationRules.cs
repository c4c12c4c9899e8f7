// Part of the Unity engine stand-in (not Unity's surface): Unity's rules for which fields of a script or a
// [Serializable] class are serialized (public, or [SerializeField]; not static, const, readonly or [NonSerialized];
// of a type Unity can hold), shared by the scene filling, Instantiate and JsonUtility.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializationRules
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, List<FieldInfo>> s_cache = new Dictionary<Type, List<FieldInfo>>();

		internal static readonly Assembly StubsAssembly = typeof(Object).Assembly;

		// the engine's own bases, whose state the stand-in keeps itself
		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform)
				|| t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ValueType);
		}

		internal static bool IsStubType(Type t)
		{
			return t.Assembly == StubsAssembly;
		}

		internal static bool IsSerializableClass(Type t)
		{
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
				return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System"))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (IsStubType(t) && t.IsClass);
		}

		static bool IsListType(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray)
				return t.GetElementType();
			if (IsListType(t))
				return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsArray ? t.GetArrayRank() == 1 : IsListType(t))
			{
				Type e = ElementType(t);
				return e.IsArray == false && !IsListType(e) && IsSerializableType(e);
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType)
				return IsStubType(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
			return IsSerializableClass(t);
		}

		// the serialized fields of a script, ScriptableObject or [Serializable] class, base classes first
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields;
			if (s_cache.TryGetValue(type, out fields))
				return fields;
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				chain.Insert(0, t);
			fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (f.Name.Contains("<"))
						continue;
					if (IsSerializableType(f.FieldType))
						fields.Add(f);
				}
			}
			s_cache[type] = fields;
			return fields;
		}

		// every instance field below the engine's bases but [NonSerialized] ones (the state of the stand-ins'
		// own components, which Unity keeps in its native part)
		internal static List<FieldInfo> AllFields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (!f.IsStatic && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false))
						fields.Add(f);
			return fields;
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType)
				return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
