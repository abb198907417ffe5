// Stand-in for the Unity engine's WWW, WWWForm and JsonUtility. file:// reads a file; an http or https request
// goes to the host that the setting WWW_HOST names (this machine by default), on WWW.port when a test sets it, so
// nothing leaves it. The request completes before the constructor returns, so a run is repeatable. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public sealed class WWW
	{
		/// <summary>The host that every http and https request goes to.</summary>
		public static string host = Environment.GetEnvironmentVariable("WWW_HOST") ?? "localhost";
		/// <summary>The port that every http and https request goes to; -1 keeps the URL's own.</summary>
		public static int port = -1;

		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				}
				else
				{
					UriBuilder target = new UriBuilder(url);
					target.Host = host;
					if (port > 0) target.Port = port;
					Debug.Log("WWW: " + url + " -> " + target.Uri);
					using (HttpClient client = new HttpClient())
					{
						client.Timeout = TimeSpan.FromSeconds(5);
						HttpResponseMessage response = form == null
							? client.GetAsync(target.Uri).GetAwaiter().GetResult()
							: client.PostAsync(target.Uri, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
						bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			isDone = true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public static class JsonUtility
	{
		/// <summary>Fills the public fields of a new T from a JSON object.</summary>
		public static T FromJson<T>(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return (T)Fill(typeof(T), doc.RootElement);
			}
		}

		static object Fill(Type type, JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
			if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type);
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Fill(type.GetElementType(), item), i++);
				return a;
			}
			object obj = Activator.CreateInstance(type, true);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				JsonElement value;
				if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out value)) f.SetValue(obj, Fill(f.FieldType, value));
			}
			return obj;
		}
	}
}
