using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A named key/value store that the game's parts fill with their keys (AddKeys) and read back
/// (ReadKeys). It is kept as an XML document: one element a key, named after the kind of value
/// (bool, int, long, float, double, string, an enum with its type, a list of those, or an object as
/// JSON with its type), so each value comes back with the type it was stored with. Reads convert
/// between numeric types and between enums and their numbers or names.
/// </summary>
public class SaveData
{
	public const string extension = ".xml";

	public readonly string name;

	private readonly Dictionary<string, object> values = new Dictionary<string, object>();

	private static readonly Dictionary<string, Type> scalarTypes = new Dictionary<string, Type>
	{
		{ "bool", typeof(bool) }, { "int", typeof(int) }, { "long", typeof(long) }, { "float", typeof(float) },
		{ "double", typeof(double) }, { "string", typeof(string) }, { "uint", typeof(uint) }, { "short", typeof(short) },
		{ "byte", typeof(byte) },
	};

	public SaveData(string name)
	{
		this.name = name;
	}

	public object this[string key]
	{
		set { values[key] = value; }
	}

	public bool HasKey(string key)
	{
		return values.ContainsKey(key);
	}

	/// <summary>
	/// The value under key as a T, or defaultValue when the key is missing or its value cannot be
	/// read as a T.
	/// </summary>
	public T GetValue<T>(string key, T defaultValue = default(T))
	{
		T value;
		return TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool TryGetValue<T>(string key, out T value)
	{
		value = default(T);
		object stored;
		if (!values.TryGetValue(key, out stored))
			return false;
		object converted;
		if (!convert(stored, typeof(T), out converted))
			return false;
		value = (T)converted;
		return true;
	}

	private static bool convert(object stored, Type type, out object result)
	{
		result = null;
		if (stored == null)
			return !type.IsValueType;
		if (type.IsInstanceOfType(stored))
		{
			result = stored;
			return true;
		}
		try
		{
			// A saved list comes back as a List<item>; an array or another collection of the same
			// items is made from it.
			if (stored is IList && type != typeof(string))
			{
				Type item = listItemType(type);
				if (item == null || item != listItemType(stored.GetType()))
					return false;
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(item, ((IList)stored).Count);
					((IList)stored).CopyTo(array, 0);
					result = array;
				}
				else
					result = Activator.CreateInstance(type, stored);
				return true;
			}
			if (type.IsEnum)
			{
				if (stored is string)
					result = Enum.Parse(type, (string)stored);
				else
					result = Enum.ToObject(type, Convert.ToInt64(stored, CultureInfo.InvariantCulture));
				return true;
			}
			if (stored is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				result = Convert.ChangeType(stored is Enum ? Convert.ToInt64(stored) : stored, type, CultureInfo.InvariantCulture);
				return true;
			}
		}
		catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is MissingMethodException)
		{
		}
		return false;
	}

	#region Writing
	public byte[] GetBytes()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			write(stream);
			return stream.ToArray();
		}
	}

	public void Save(string path)
	{
		path = localPath(path);
		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
			Directory.CreateDirectory(directory);
		File.WriteAllBytes(path, GetBytes());
	}

	private void write(Stream stream)
	{
		XElement root = new XElement("SaveData", new XAttribute("name", name ?? string.Empty));
		foreach (KeyValuePair<string, object> pair in values)
		{
			XElement element = toElement(pair.Value);
			element.ReplaceAttributes(new XAttribute("key", pair.Key), element.Attributes());
			root.Add(element);
		}
		new XDocument(root).Save(stream);
	}

	private static XElement toElement(object value)
	{
		if (value == null)
			return new XElement("null");
		Type type = value.GetType();
		string scalar = scalarName(type);
		if (scalar != null)
			return new XElement(scalar, scalarText(value));
		if (type.IsEnum)
			return new XElement("enum", new XAttribute("type", type.FullName), value.ToString());
		Type item = listItemType(type);
		if (item != null)
		{
			XElement list = new XElement("list", new XAttribute("of", item.IsEnum ? "enum" : scalarName(item)));
			if (item.IsEnum)
				list.SetAttributeValue("type", item.FullName);
			foreach (object entry in (IEnumerable)value)
				list.Add(new XElement("item", item.IsEnum ? entry.ToString() : scalarText(entry)));
			return list;
		}
		return new XElement("object", new XAttribute("type", type.FullName), JsonUtility.ToJson(value));
	}

	private static string scalarName(Type type)
	{
		foreach (KeyValuePair<string, Type> pair in scalarTypes)
			if (pair.Value == type)
				return pair.Key;
		return null;
	}

	private static string scalarText(object value)
	{
		if (value is string)
			return (string)value;
		if (value is bool)
			return XmlConvert.ToString((bool)value);
		if (value is float)
			return XmlConvert.ToString((float)value);
		if (value is double)
			return XmlConvert.ToString((double)value);
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The item type of an array, list or set of scalars or enums, or null for anything else.
	/// </summary>
	private static Type listItemType(Type type)
	{
		if (type == typeof(string))
			return null;
		Type item = type.IsArray ? type.GetElementType() : type.GetInterfaces().Concat(new[] { type })
			.Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
			.Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
		return item != null && (item.IsEnum || scalarName(item) != null) ? item : null;
	}
	#endregion

	/// <summary>
	/// Callers build some paths with backslashes; they are read as this machine's separator.
	/// </summary>
	private static string localPath(string path)
	{
		return path.Replace('\\', Path.DirectorySeparatorChar);
	}

	#region Reading
	public static SaveData Load(Stream stream)
	{
		XElement root = XDocument.Load(stream, LoadOptions.PreserveWhitespace).Root;
		if (root == null || root.Name.LocalName != "SaveData")
			throw new InvalidDataException("Not a save: the document's root is not SaveData");
		SaveData data = new SaveData((string)root.Attribute("name"));
		foreach (XElement element in root.Elements())
		{
			string key = (string)element.Attribute("key");
			if (key != null)
				data.values[key] = fromElement(element);
		}
		return data;
	}

	public static SaveData Load(string path)
	{
		using (FileStream stream = File.OpenRead(localPath(path)))
			return Load(stream);
	}

	/// <summary>
	/// Reads a save shipped with the game (the developers' saves) from the StreamingAssets folder
	/// beside the program.
	/// </summary>
	public static SaveData LoadFromStreamingAssets(string fileName)
	{
		return Load(Path.Combine(Application.dataPath, "StreamingAssets", fileName));
	}

	private static object fromElement(XElement element)
	{
		string kind = element.Name.LocalName;
		switch (kind)
		{
			case "null":
				return null;
			case "enum":
				return Enum.Parse(findType((string)element.Attribute("type")), element.Value);
			case "object":
				return JsonUtility.FromJson(element.Value, findType((string)element.Attribute("type")));
			case "list":
				string of = (string)element.Attribute("of");
				Type item = of == "enum" ? findType((string)element.Attribute("type")) : scalarType(of);
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (XElement entry in element.Elements("item"))
					list.Add(item.IsEnum ? Enum.Parse(item, entry.Value) : parseScalar(item, entry.Value));
				return list;
			default:
				return parseScalar(scalarType(kind), element.Value);
		}
	}

	private static Type scalarType(string kind)
	{
		Type type;
		if (kind == null || !scalarTypes.TryGetValue(kind, out type))
			throw new InvalidDataException("Unknown kind of saved value: " + kind);
		return type;
	}

	private static object parseScalar(Type type, string text)
	{
		if (type == typeof(string))
			return text;
		if (type == typeof(bool))
			return XmlConvert.ToBoolean(text);
		if (type == typeof(float))
			return XmlConvert.ToSingle(text);
		if (type == typeof(double))
			return XmlConvert.ToDouble(text);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A saved type name: the game's own types first, then the base library's.
	/// </summary>
	private static Type findType(string fullName)
	{
		Type type = typeof(SaveData).Assembly.GetType(fullName) ?? Type.GetType(fullName);
		if (type == null)
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
		if (type == null)
			throw new InvalidDataException("Unknown saved type: " + fullName);
		return type;
	}
	#endregion
}
