// Stand-in for the Unity engine's Resources and TextAsset (not the engine's code): host assets, text and JSON files under Resources/, placeholders for art and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Resolves Resources.Load paths in this order: the host's registered assets, then a cache
	/// keyed by path and type, then a .txt or .json file beside the program, then a placeholder.
	/// The JSON reader fills public fields by reflection and loads engine-object fields back
	/// through Resources.Load.
	/// </summary>
	public sealed class TextAsset : Object
	{
		private string m_Text;

		/// <summary>Stand-in addition (later engine versions have it): a text asset holding the text.</summary>
		public TextAsset(string aText)
		{
			m_Text = aText;
		}

		public string text
		{
			get { return m_Text; }
		}
	}

	public sealed class Resources
	{
		private static Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();

		internal static void Reset()
		{
			m_Cache.Clear();
		}

		public static Object Load(string aPath)
		{
			return Load(aPath, typeof(Object));
		}

		/// <summary>
		/// The host's asset for the path; else a file under the program's Resources folder (.txt as a
		/// TextAsset, .json filling a ScriptableObject); else a blank placeholder (a prefab for
		/// GameObject and components, a bare object for art types); null for text or data with no file.
		/// The same path and type give the same object until EngineHost.Reset.
		/// </summary>
		public static Object Load(string aPath, Type aType)
		{
			string lPath = aPath.Replace('\\', '/').Trim('/');
			Object lAsset;
			if (EngineHost.m_Assets.TryGetValue(lPath, out lAsset))
			{
				if (aType.IsInstanceOfType(lAsset))
				{
					return lAsset;
				}
				return lAsset is GameObject lObject && typeof(Component).IsAssignableFrom(aType) ? lObject.GetComponent(aType) : null;
			}
			string lKey = lPath + "|" + aType.FullName;
			if (m_Cache.TryGetValue(lKey, out lAsset))
			{
				return lAsset;
			}
			string lName = lPath.Substring(lPath.LastIndexOf('/') + 1);
			// Where the engine gives null for a path with no asset, this stub instead creates a
			// blank placeholder for GameObject, component and other concrete engine object types.
			// It caches that placeholder, so the same path and type return it again.
			lAsset = LoadFile(lPath, aType, lName) ?? Placeholder(aType);
			if (lAsset is not null)
			{
				lAsset.name = lName;
				m_Cache[lKey] = lAsset;
			}
			return lAsset;
		}

		private static Object LoadFile(string aPath, Type aType, string aName)
		{
			// The engine reads assets built from the project's Resources folders. This stub reads
			// loose files from a Resources folder under the program's base directory instead.
			string lFile = Path.Combine(global::System.AppContext.BaseDirectory, "Resources", aPath);
			if (aType.IsAssignableFrom(typeof(TextAsset)) && File.Exists(lFile + ".txt"))
			{
				return new TextAsset(File.ReadAllText(lFile + ".txt"));
			}
			if (typeof(ScriptableObject).IsAssignableFrom(aType) && !aType.IsAbstract && File.Exists(lFile + ".json"))
			{
				ScriptableObject lObject = (ScriptableObject)Activator.CreateInstance(aType, true);
				using (JsonDocument lDocument = JsonDocument.Parse(File.ReadAllText(lFile + ".json"), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				{
					Json.Fill(lObject, lDocument.RootElement);
				}
				lObject.name = aName;
				lObject.Enable();
				return lObject;
			}
			return null;
		}

		private static Object Placeholder(Type aType)
		{
			if (aType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(aType) && !aType.IsAbstract))
			{
				GameObject lPrefab = new GameObject();
				Engine.MakePrefab(lPrefab);
				return aType == typeof(GameObject) ? lPrefab : lPrefab.AddComponent(aType);
			}
			if (aType == typeof(Object) || aType == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(aType) || aType.IsAbstract || !typeof(Object).IsAssignableFrom(aType))
			{
				return null;
			}
			return (Object)Activator.CreateInstance(aType, true);
		}
	}

	/// <summary>Fills public fields from JSON: numbers, strings, bools, enums (name or number), arrays and lists, Color {r,g,b,a}, vectors {x,y,z,w}, nested classes and structs, System.Type by name, engine objects by Resources path.</summary>
	internal static class Json
	{
		internal static void Fill(object aTarget, JsonElement aObject)
		{
			foreach (JsonProperty lProperty in aObject.EnumerateObject())
			{
				FieldInfo lField = FindField(aTarget.GetType(), lProperty.Name);
				if (lField != null)
				{
					lField.SetValue(aTarget, Convert(lProperty.Value, lField.FieldType));
				}
			}
		}

		private static FieldInfo FindField(Type aType, string aName)
		{
			FieldInfo[] lFields = aType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			foreach (string lCandidate in new string[] { aName, "m_" + aName })
			{
				foreach (FieldInfo lField in lFields)
				{
					if (string.Equals(lField.Name, lCandidate, StringComparison.OrdinalIgnoreCase))
					{
						return lField;
					}
				}
			}
			return null;
		}

		private static object Convert(JsonElement aValue, Type aType)
		{
			if (aValue.ValueKind == JsonValueKind.Null)
			{
				return aType.IsValueType ? Activator.CreateInstance(aType) : null;
			}
			if (aType == typeof(string))
			{
				return aValue.ValueKind == JsonValueKind.String ? aValue.GetString() : aValue.GetRawText();
			}
			if (aType.IsEnum)
			{
				return aValue.ValueKind == JsonValueKind.String ? Enum.Parse(aType, aValue.GetString(), true) : Enum.ToObject(aType, aValue.GetInt64());
			}
			if (aType == typeof(bool))
			{
				return aValue.GetBoolean();
			}
			if (aType.IsPrimitive)
			{
				return System.Convert.ChangeType(aValue.GetDouble(), aType, CultureInfo.InvariantCulture);
			}
			if (aType == typeof(Type))
			{
				return FindType(aValue.GetString());
			}
			if (typeof(Object).IsAssignableFrom(aType))
			{
				return Resources.Load(aValue.GetString(), aType);
			}
			if (aType == typeof(Color) && aValue.ValueKind == JsonValueKind.Object)
			{
				object lColor = new Color(0f, 0f, 0f, 1f);
				Fill(lColor, aValue);
				return lColor;
			}
			if (aType.IsArray)
			{
				List<object> lItems = Items(aValue, aType.GetElementType());
				Array lArray = Array.CreateInstance(aType.GetElementType(), lItems.Count);
				for (int i = 0; i < lItems.Count; i++)
				{
					lArray.SetValue(lItems[i], i);
				}
				return lArray;
			}
			if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lList = (IList)Activator.CreateInstance(aType);
				foreach (object lItem in Items(aValue, aType.GetGenericArguments()[0]))
				{
					lList.Add(lItem);
				}
				return lList;
			}
			if (aValue.ValueKind == JsonValueKind.Object && !typeof(IEnumerable).IsAssignableFrom(aType))
			{
				object lObject = Create(aType, aValue);
				Fill(lObject, aValue);
				return lObject;
			}
			return JsonSerializer.Deserialize(aValue.GetRawText(), aType, new JsonSerializerOptions { IncludeFields = true });
		}

		private static List<object> Items(JsonElement aArray, Type aItemType)
		{
			List<object> lItems = new List<object>();
			foreach (JsonElement lItem in aArray.EnumerateArray())
			{
				lItems.Add(Convert(lItem, aItemType));
			}
			return lItems;
		}

		/// <summary>A new value of the type: by its parameterless constructor, else by a constructor whose parameter names are all JSON properties, else blank.</summary>
		private static object Create(Type aType, JsonElement aObject)
		{
			if (aType.IsValueType || aType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(aType, true);
			}
			foreach (ConstructorInfo lConstructor in aType.GetConstructors())
			{
				ParameterInfo[] lParameters = lConstructor.GetParameters();
				object[] lArguments = new object[lParameters.Length];
				bool lMatch = true;
				for (int i = 0; i < lParameters.Length && lMatch; i++)
				{
					lMatch = false;
					foreach (JsonProperty lProperty in aObject.EnumerateObject())
					{
						if (string.Equals(lProperty.Name, lParameters[i].Name, StringComparison.OrdinalIgnoreCase))
						{
							lArguments[i] = Convert(lProperty.Value, lParameters[i].ParameterType);
							lMatch = true;
						}
					}
				}
				if (lMatch)
				{
					return lConstructor.Invoke(lArguments);
				}
			}
			return RuntimeHelpers.GetUninitializedObject(aType);
		}

		private static Type FindType(string aName)
		{
			Type lType = Type.GetType(aName);
			if (lType != null)
			{
				return lType;
			}
			foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] lTypes;
				try
				{
					lTypes = lAssembly.GetTypes();
				}
				catch (ReflectionTypeLoadException lException)
				{
					lTypes = lException.Types;
				}
				foreach (Type lCandidate in lTypes)
				{
					if (lCandidate != null && (lCandidate.FullName == aName || lCandidate.Name == aName))
					{
						return lCandidate;
					}
				}
			}
			return null;
		}
	}
}
