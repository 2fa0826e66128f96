// Stands in for Unity's UnityEngine.Resources: data assets read from Resources/<path>.json, prefabs from EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		private static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Clear()
		{
			loaded.Clear();
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject))
			{
				GameObject prefab;
				return EngineHost.prefabs.TryGetValue(path, out prefab) ? (T)(Object)prefab : null;
			}
			string key = typeof(T).FullName + ":" + path;
			Object asset;
			if (!loaded.TryGetValue(key, out asset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				// Only ScriptableObject types load here, from a JSON file, besides prefabs
				// registered with EngineHost; any other type, such as a texture or text asset,
				// gives null, where Unity would load the asset.
				if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file))
				{
					return null;
				}
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					asset = (Object)Read(doc.RootElement, typeof(T));
				}
				asset.name = Path.GetFileName(path);
				loaded[key] = asset;
			}
			return (T)asset;
		}

		// A JSON value as a field of type t: keys are field names, enums by name or number,
		// references to other assets stay empty.
		private static object Read(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null || (typeof(Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t)))
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string))
			{
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (t.IsEnum)
			{
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			}
			if (t == typeof(bool))
			{
				return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			}
			if (t.IsPrimitive)
			{
				return Convert.ChangeType(v.GetDouble(), t);
			}
			if (t.IsArray || Cloner.IsList(t))
			{
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				foreach (JsonElement item in v.EnumerateArray())
				{
					list.Add(Read(item, e));
				}
				if (!t.IsArray)
				{
					return list;
				}
				Array a = Array.CreateInstance(e, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			object obj = Cloner.New(t);
			foreach (FieldInfo f in Cloner.SerializedFields(t))
			{
				JsonElement fv;
				if (v.TryGetProperty(f.Name, out fv))
				{
					f.SetValue(obj, Read(fv, f.FieldType));
				}
			}
			return obj;
		}
	}
}
