// Stands in for Unity's serialization as Instantiate uses it: copies the serialized fields of a tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int MaxDepth = 7;
		private static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Clone(Object original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = go != null ? go : comp.gameObject;
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			if (root.activeSelf)
			{
				root.OnHierarchyActive(true);
			}
			return go != null ? root : (Object)map[comp];
		}

		// New objects and fresh components (field initializers run), no life-cycle calls yet.
		private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.SetActive(src.activeSelf);
			map[src] = dst;
			map[src.transform] = dst.transform;
			if (parent != null)
			{
				dst.transform.AttachLocal(parent);
			}
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)New(c.GetType());
					dst.Attach(n);
					map[c] = n;
				}
			}
			foreach (Transform child in src.transform.children)
			{
				CopyTree(child.gameObject, dst.transform, map);
			}
			return dst;
		}

		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity's serialized fields: public ones and [SerializeField] ones of a type Unity can store.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			fieldCache[type] = list;
			return list;
		}

		internal static bool CanSerialize(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && CanSerialize(t.GetElementType());
			}
			if (IsList(t))
			{
				return CanSerialize(t.GetGenericArguments()[0]);
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
			{
				return true;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
				&& !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(dst.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
			}
		}

		// As Unity stores it: references into the copied tree point at the copies; null strings,
		// arrays, lists and plain classes come back empty.
		private static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				object mapped;
				return v != null && map.TryGetValue(v, out mapped) ? mapped : v;
			}
			if (t == typeof(string))
			{
				return v == null ? "" : v;
			}
			if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == typeof(Object).Assembly))
			{
				return v;
			}
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = v as Array;
				Array n = Array.CreateInstance(e, a == null ? 0 : a.Length);
				for (int i = 0; i < n.Length; i++)
				{
					n.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
				}
				return n;
			}
			if (IsList(t))
			{
				IList n = (IList)Activator.CreateInstance(t);
				if (v != null)
				{
					foreach (object item in (IList)v)
					{
						n.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
					}
				}
				return n;
			}
			if (depth >= MaxDepth)
			{
				return t.IsValueType ? v : null;
			}
			object copy = New(t);
			if (v != null)
			{
				CopyFields(v, copy, map, depth + 1);
			}
			return copy;
		}
	}
}
