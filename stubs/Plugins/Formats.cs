// Small working replacements for two plugins: PListManager (reads an Apple plist's XML, from the TextAsset that
// Resources holds under the file name, into Hashtables) and MiniJsonExtensions (a JSON object into a Hashtable,
// through System.Text.Json). Written from their callers.
using System;
using System.Collections;
using System.Globalization;
using System.Text.Json;
using System.Xml;
using UnityEngine;

public static class PListManager
{
	/// <summary>Fills table with the plist's root dict; dict, array, string, integer, real, true and false are read.</summary>
	public static bool ParsePListFile(string fileName, ref Hashtable table)
	{
		TextAsset asset = Resources.Load(fileName) as TextAsset;
		if (asset == null)
		{
			Debug.Log("PListManager: no plist " + fileName);
			return false;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.XmlResolver = null;
		using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(asset.text), settings))
		{
			doc.Load(reader);
		}
		XmlNode root = doc.DocumentElement;
		if (root != null && root.Name == "plist") root = FirstElement(root);
		Hashtable parsed = root == null ? null : Parse(root) as Hashtable;
		if (parsed == null) return false;
		if (table == null) table = new Hashtable();
		foreach (DictionaryEntry e in parsed) table[e.Key] = e.Value;
		return true;
	}

	static XmlNode FirstElement(XmlNode node)
	{
		foreach (XmlNode child in node.ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element) return child;
		}
		return null;
	}

	static object Parse(XmlNode node)
	{
		switch (node.Name)
		{
			case "dict":
				Hashtable dict = new Hashtable();
				string key = null;
				foreach (XmlNode child in node.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Element) continue;
					if (child.Name == "key") key = child.InnerText;
					else if (key != null) { dict[key] = Parse(child); key = null; }
				}
				return dict;
			case "array":
				ArrayList list = new ArrayList();
				foreach (XmlNode child in node.ChildNodes)
				{
					if (child.NodeType == XmlNodeType.Element) list.Add(Parse(child));
				}
				return list;
			case "integer": return int.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
			case "real": return float.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
			case "true": return true;
			case "false": return false;
			default: return node.InnerText;
		}
	}
}

public static class MiniJsonExtensions
{
	/// <summary>A JSON object as a Hashtable (arrays as ArrayList, numbers as double); null when the text is not an object.</summary>
	public static Hashtable hashtableFromJson(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return Convert(doc.RootElement) as Hashtable;
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
