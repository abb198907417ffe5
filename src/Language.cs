/// <summary>
/// The languages that texts and voice come in; Russian is the one that ROOT sets.
/// </summary>
public enum Language
{
	Russian,
	English
};
