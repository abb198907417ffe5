using System;

/// <summary>
/// One string in Russian and English; key names it in the localization table.
/// </summary>
[Serializable]
public class StringLocalized
{
	public string key;
	public string en;
	public string ru;

	public StringLocalized(){ }

	/// <summary>
	/// The text in PUBLIC.language; when that one is empty the other language's text is used, since
	/// many entries hold only ru.
	/// </summary>
	public string getString()
	{
		bool rus = PUBLIC.language == Language.Russian;
		string str = rus ? ru : en;
		if (string.IsNullOrEmpty(str))
			str = rus ? en : ru;
		return str;
	}
}
