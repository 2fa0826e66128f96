// Stands in for Unity's script messaging: finds a script method by name and calls it, logging its errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scripts
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static Dictionary<string, List<MethodInfo>> cache = new Dictionary<string, List<MethodInfo>>();

		// The most derived method of that name for each parameter count (0 or 1).
		private static List<MethodInfo> Find(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			List<MethodInfo> found;
			if (!cache.TryGetValue(key, out found))
			{
				found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						int n = m.GetParameters().Length;
						if (m.Name == name && n <= 1 && !m.IsGenericMethodDefinition && !found.Exists(delegate(MethodInfo f) { return f.GetParameters().Length == n; }))
						{
							found.Add(m);
						}
					}
				}
				cache[key] = found;
			}
			return found;
		}

		// The method taking the value (when given and accepted), else the one without arguments.
		internal static MethodInfo Pick(object target, string name, object value, bool withValue)
		{
			MethodInfo chosen = null;
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (withValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					return m;
				}
				if (ps.Length == 0)
				{
					chosen = m;
				}
			}
			return chosen;
		}

		// A life-cycle call: the method without arguments, if the script has one.
		internal static object Call(object target, string name)
		{
			MethodInfo m = Pick(target, name, null, false);
			return m == null ? null : Run(target, m, null);
		}

		// A message; a returned IEnumerator runs as a coroutine. False if nothing received it.
		internal static bool Send(object target, string name, object value)
		{
			MethodInfo m = Pick(target, name, value, true);
			if (m == null)
			{
				return false;
			}
			IEnumerator routine = Run(target, m, value) as IEnumerator;
			if (routine != null)
			{
				((MonoBehaviour)target).StartCoroutine(routine);
			}
			return true;
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		internal static object Run(object target, MethodInfo m, object value)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}
	}
}
