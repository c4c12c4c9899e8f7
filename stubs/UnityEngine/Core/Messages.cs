// Part of the Unity engine stand-in (not Unity's surface): finds a script's message methods by name, public or
// private, in its class and the classes above it, and calls them, logging what they throw as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// the method of that name with the fewest parameters, looked for from the object's class upwards
		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_cache.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_cache[type] = methods;
			}
			MethodInfo found;
			if (methods.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
						&& (found == null || m.GetParameters().Length < found.GetParameters().Length))
						found = m;
				if (found != null)
					break;
			}
			methods[name] = found;
			return found;
		}

		internal static bool Has(Object target, string name)
		{
			return Find(target.GetType(), name) != null;
		}

		static object[] Arguments(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
				return null;
			if (value == null && ps[0].ParameterType.IsValueType)
				value = Activator.CreateInstance(ps[0].ParameterType);
			return new object[] { value };
		}

		static object Invoke(MethodInfo m, Object target, object value)
		{
			try
			{
				return m.Invoke(target, Arguments(m, value));
			}
			catch (TargetInvocationException e)
			{
				Engine.LogCaught(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Engine.LogCaught(e);
			}
			return null;
		}

		// calls the message if the script has it; returns what it returned (an IEnumerator for a coroutine Start)
		internal static object Call(Object target, string name)
		{
			return Call(target, name, null);
		}

		internal static object Call(Object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			return m == null ? null : Invoke(m, target, value);
		}

		// SendMessage: true when the script has such a method
		internal static bool Send(Object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return false;
			Invoke(m, target, value);
			return true;
		}

		// StartCoroutine(string): the routine that the named method returns
		internal static IEnumerator CallForRoutine(Object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				return null;
			return Invoke(m, target, value) as IEnumerator;
		}
	}
}
