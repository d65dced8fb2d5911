// Stand-in for Unity's Resources, PlayerPrefs and JsonUtility: prefabs and assets read from the JSON files in
// Resources/ next to the program, preferences kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		private static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = LoadAsset(path);
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return go.GetComponent(systemTypeInstance);
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
			{
				return new T[0];
			}
			List<T> result = new List<T>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
				T asset = Load<T>(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length));
				if (asset != null)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// Drops any cached asset, GameObjects included; Unity refuses to unload GameObjects
			// and components and logs an error.
			foreach (KeyValuePair<string, Object> entry in s_cache.ToArray())
			{
				if (ReferenceEquals(entry.Value, assetToUnload))
				{
					s_cache.Remove(entry.Key);
				}
			}
		}

		internal static void ClearCache()
		{
			s_cache.Clear();
		}

		private static Object LoadAsset(string path)
		{
			Object asset;
			if (s_cache.TryGetValue(path, out asset))
			{
				return asset;
			}
			string file = Path.Combine(Root, path + ".json");
			if (!File.Exists(file))
			{
				file = Path.Combine(Root, path + ".txt");
				if (!File.Exists(file))
				{
					return null;
				}
			}
			string text = File.ReadAllText(file);
			if (file.EndsWith(".txt", StringComparison.Ordinal))
			{
				asset = new TextAsset(text);
			}
			else
			{
				JObject json = JObject.Parse(text);
				// JSON with components or a type becomes a prefab or object here; Unity imports
				// every .json file as a TextAsset.
				if (json["components"] != null)
				{
					asset = new PrefabLoader().Load(json, Path.GetFileName(path));
				}
				else if (json["type"] != null)
				{
					asset = (Object)Activator.CreateInstance(FindType((string)json["type"]), true);
					Serializer.Populate(asset, (JObject)json["fields"] ?? new JObject(), new PrefabLoader());
					Serializer.FillNulls(asset);
				}
				else
				{
					asset = new TextAsset(text);
				}
			}
			asset.name = Path.GetFileName(path);
			s_cache[path] = asset;
			return asset;
		}

		/// <summary>A blank placeholder for missing art or sound: a Sprite or AudioClip with a name.</summary>
		internal static Object Placeholder(string name, Type type)
		{
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		internal static Type FindType(string name)
		{
			Type type;
			if (s_types.TryGetValue(name, out type))
			{
				return type;
			}
			Type[] all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).ToArray();
			type = all.FirstOrDefault(t => t.FullName == name) ?? all.SingleOrDefault(t => t.Name == name);
			if (type == null)
			{
				throw new ArgumentException("Unknown type in a resource: " + name);
			}
			s_types[name] = type;
			return type;
		}

		/// <summary>Builds a prefab asset (an inactive-to-the-world hierarchy) from its JSON description.</summary>
		private class PrefabLoader : Serializer.IReferenceResolver
		{
			private GameObject m_root;
			private readonly List<KeyValuePair<Component, JObject>> m_fields = new List<KeyValuePair<Component, JObject>>();

			public GameObject Load(JObject json, string name)
			{
				m_root = Create(json, name);
				foreach (KeyValuePair<Component, JObject> entry in m_fields)
				{
					Serializer.Populate(entry.Key, entry.Value, this);
					Serializer.FillNulls(entry.Key);
				}
				return m_root;
			}

			private GameObject Create(JObject json, string defaultName)
			{
				JArray components = (JArray)json["components"] ?? new JArray();
				bool rect = components.Any(c => (string)c["type"] == "UnityEngine.RectTransform");
				GameObject go = new GameObject((string)json["name"] ?? defaultName, true, rect ? typeof(RectTransform) : typeof(Transform));
				go.layer = (int?)json["layer"] ?? 0;
				go.m_activeSelf = (bool?)json["active"] ?? true;
				foreach (JObject c in components)
				{
					Type type = FindType((string)c["type"]);
					Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : Engine.AddComponentInternal(go, type);
					if (c["enabled"] != null)
					{
						((Behaviour)component).m_enabled = (bool)c["enabled"];
					}
					if (c["fields"] != null)
					{
						m_fields.Add(new KeyValuePair<Component, JObject>(component, (JObject)c["fields"]));
					}
				}
				JToken position = json["position"];
				if (position != null)
				{
					go.transform.m_localPosition = new Vector3((float)position["x"], (float)position["y"], (float?)position["z"] ?? 0f);
				}
				foreach (JObject child in (JArray)json["children"] ?? new JArray())
				{
					GameObject childGo = Create(child, "GameObject");
					childGo.transform.m_parent = go.transform;
					go.transform.m_children.Add(childGo.transform);
				}
				return go;
			}

			private GameObject Find(string path)
			{
				Transform t = string.IsNullOrEmpty(path) ? m_root.transform : m_root.transform.Find(path);
				if (t == null)
				{
					throw new ArgumentException("No object at '" + path + "' in prefab " + m_root.name);
				}
				return t.gameObject;
			}

			public Object Resolve(JObject value, Type fieldType)
			{
				if (value["res"] != null)
				{
					return Resources.Load((string)value["res"], fieldType);
				}
				GameObject go = Find((string)value["ref"]);
				if (fieldType == typeof(GameObject) || fieldType == typeof(Object))
				{
					return go;
				}
				Component c = go.GetComponent(fieldType);
				if (c == null)
				{
					throw new ArgumentException("No " + fieldType.Name + " on '" + value["ref"] + "' in prefab " + m_root.name);
				}
				return c;
			}

			public Object ResolveListener(string path, string method)
			{
				GameObject go = Find(path);
				foreach (Component c in go.m_components)
				{
					if (c.GetType().GetMethods().Any(m => m.Name == method))
					{
						return c;
					}
				}
				throw new ArgumentException("No component with method " + method + " on '" + path + "' in prefab " + m_root.name);
			}
		}
	}

	public static class PlayerPrefs
	{
		private static JObject s_values;
		private static string s_file;

		private static JObject Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_values == null || s_file != file)
				{
					s_file = file;
					s_values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
				}
				return s_values;
			}
		}

		internal static void Reload()
		{
			s_values = null;
		}

		private static void Set(string key, JToken value)
		{
			Values[key] = value;
			// Every change is written to disk at once; Unity keeps changes in memory until
			// PlayerPrefs.Save or quit.
			Save();
		}

		private static void Save()
		{
			File.WriteAllText(s_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), Values.ToString(Formatting.Indented));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JToken value = Values[key];
			return value != null && value.Type == JTokenType.Integer ? (int)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JToken value = Values[key];
			return value != null && value.Type == JTokenType.String ? (string)value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static bool HasKey(string key)
		{
			return Values[key] != null;
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null)
			{
				return "";
			}
			return Serializer.ToJson(obj, obj.GetType(), 0).ToString(Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			return (T)Serializer.FromJson(json, typeof(T));
		}
	}
}
