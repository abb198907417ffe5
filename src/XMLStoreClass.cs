/*
 * Persists objects as XML through XmlSerializer, in four ways: plain files, an encoded form,
 * read-only assets under Resources/xml, and deep copies made by a serialize-deserialize round
 * trip. Every file path is getPath() plus the given name, which means persistentDataPath on
 * Android and iOS and a bare relative name elsewhere. The save methods delete the file when given
 * null and rethrow failures wrapped with the file name. The file loaders log failures and return
 * null. LoadAndSave tries the file, then the resource, then returns the passed default, and writes
 * nothing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class XMLStoreClass
{
	public XMLStoreClass getClone()
	{
		return Clone(this);
	}

	/// <summary>
	/// Serializes by the runtime type of source. A type not marked serializable is only logged, and
	/// the copy is still attempted.
	/// </summary>
	public static T Clone<T>(T source)
	{
		object obj = null;
		if (!typeof(T).IsSerializable)
		{
			PUBLIC.OutDebugWarning("Clone error: " + source);
		}
		XmlSerializer xmlSerializer = new XmlSerializer(source.GetType());
		Stream stream = new MemoryStream();
		TextWriter textWriter = new StreamWriter(stream, Encoding.UTF8);
		xmlSerializer.Serialize(textWriter, source);
		stream.Seek(0L, SeekOrigin.Begin);
		obj = xmlSerializer.Deserialize(stream);
		textWriter.Close();
		stream.Close();
		return (T)obj;
	}

	/// <summary>
	/// The bytes come from ASCII encoding, so characters outside ASCII become question marks and do
	/// not survive a round trip.
	/// </summary>
	public static string GetBase64(string toEncode)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(toEncode);
		string result = Convert.ToBase64String(bytes);
		return result;
	}

	public static string Base64ToString(string toDecode)
	{
		byte[] bytes = Convert.FromBase64String(toDecode);
		return Encoding.ASCII.GetString(bytes);
	}

	/// <summary>
	/// Produces Base64 of the ASCII bytes with a random byte from 0 to 127 after each one, so the
	/// output holds twice the input bytes. DecodeString keeps only the even-indexed bytes to undo
	/// it.
	/// </summary>
	private static string CodeString(string str)
	{
		string encoded = GetBase64(str);
		byte[] bytes = Convert.FromBase64String(encoded);
		byte[] coded = new byte[bytes.Length * 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			coded[i * 2] = bytes[i];
			coded[i * 2 + 1] = (byte)UnityEngine.Random.Range(0, 128);
		}
		return Convert.ToBase64String(coded);
	}

	private static string DecodeString(string str)
	{
		byte[] coded = Convert.FromBase64String(str);
		byte[] bytes = new byte[coded.Length / 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = coded[i * 2];
		}
		string toDecode = Convert.ToBase64String(bytes);
		return Base64ToString(toDecode);
	}

	public static string getPath()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return Application.persistentDataPath + "/";
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return Application.persistentDataPath + "/";
		}
		return string.Empty;
	}

	/// <summary>
	/// Serializes to text in memory first, so a serialization failure happens before the file is
	/// opened and truncated.
	/// </summary>
	protected static void SaveToEncrypted(object obj, string fileName)
	{
		fileName = getPath() + fileName;
		if (obj != null)
		{
			PUBLIC.OutDebug("+++ saving: " + fileName + " " + obj.GetType());
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
				StringBuilder stringBuilder = new StringBuilder();
				StringWriter stringWriter = new StringWriter(stringBuilder);
				xmlSerializer.Serialize(stringWriter, obj);
				stringWriter.Close();
				FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8);
				string text = CodeString(stringBuilder.ToString());
				streamWriter.Write(text);
				streamWriter.Close();
			}
			catch (Exception ex)
			{
				throw new Exception("Could Not Serialize object to " + fileName, ex);
			}
		}
		else
		{
			File.Delete(fileName);
		}
	}

	protected static void SaveToXml(object obj, string fileName)
	{
		fileName = getPath() + fileName;
		if (obj != null)
		{
			PUBLIC.OutDebug("+++ saving: " + fileName + " " + obj.GetType());
			try
			{
				XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
				FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				StreamWriter textWriter = new StreamWriter(stream, Encoding.UTF8);
				xmlSerializer.Serialize(textWriter, obj);
				textWriter.Close();
			}
			catch (Exception ex)
			{
				throw new Exception("Could Not Serialize object to " + fileName, ex);
			}
		}
		else
		{
			File.Delete(fileName);
		}
	}

	/// <summary>
	/// Reads the whole file, drops the interleaved bytes and deserializes the rest; any failure,
	/// including a missing file, yields null.
	/// </summary>
	protected static object LoadFromEncrypted(Type type, string fileName)
	{
		object result = null;
		fileName = getPath() + fileName;
		PUBLIC.OutDebug("+++++++ start loading encrypted: " + fileName);
		try
		{
			XmlSerializer xmlSerializer = new XmlSerializer(type);
			string text = null;
			FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
			text = streamReader.ReadToEnd();
			streamReader.Close();
			TextReader textReader = new StringReader(DecodeString(text));
			result = xmlSerializer.Deserialize(textReader);
		}
		catch (Exception ex)
		{
			PUBLIC.OutDebug("!!!! Could Not Serialize object from " + fileName + ", exception: " + ex);
		}
		PUBLIC.OutDebug("+++++++ finish loading: " + fileName);
		return result;
	}

	protected static object LoadFromXml(Type type, string fileName)
	{
		object result = null;
		fileName = getPath() + fileName;
		PUBLIC.OutDebug("+++++++ start loading: " + fileName);
		try
		{
			XmlSerializer xmlSerializer = new XmlSerializer(type);
			using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				result = xmlSerializer.Deserialize(stream);
			}
		}
		catch (Exception ex)
		{
			PUBLIC.OutDebug("!!!! Could Not Serialize object from " + fileName + ", exception: " + ex);
		}
		PUBLIC.OutDebug("+++++++ finish loading: " + fileName);
		return result;
	}

	/// <summary>
	/// Drops everything from the first dot, so a.xml and a.b.xml both load the asset a. The text is
	/// first parsed into an XmlDocument with no resolver, so malformed XML throws here instead of
	/// being logged.
	/// </summary>
	protected static object LoadFromResources(Type type, string fileName)
	{
		object result = null;
		string[] array = fileName.Split('.');
		if (array != null && array.Length > 1)
		{
			fileName = array[0];
		}
		PUBLIC.OutDebug("+-+-+-+-+-+-+ start loading from resources: " + fileName);
		TextAsset textAsset = Resources.Load("xml/" + fileName) as TextAsset;
		if (textAsset != null)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(textAsset.text);
			XmlSerializer xmlSerializer = new XmlSerializer(type);
			byte[] bytes = Encoding.UTF8.GetBytes(textAsset.text);
			MemoryStream memoryStream = new MemoryStream(bytes);
			result = xmlSerializer.Deserialize(memoryStream);
			memoryStream.Close();
		}
		PUBLIC.OutDebug("+-+-+-+-+-+-+ loading complete: " + fileName);
		return result;
	}

	/// <summary>
	/// Only the type of data matters for the lookups; a null data throws on GetType.
	/// </summary>
	protected static object LoadAndSave(object data, string fileName)
	{
		Type type = data.GetType();
		object obj = LoadFromXml(type, fileName);
		if (obj == null)
		{
			obj = LoadFromResources(type, fileName);
			if (obj == null)
			{
				obj = data;
			}
		}
		return obj;
	}

	protected string getSuffix()
	{
		return ".xml";
	}
}
