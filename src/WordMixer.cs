/*
 * Scrambles the letters of a word. Mix lowercases the input, resets the shared static attempt
 * counter and uses Mix6. Mix6 reshuffles while the result still contains any three consecutive
 * letters of the original, up to five attempts in all. Mix1 to Mix5 are other shuffles that log
 * their results, and Mix1 and Mix4 fall back to Mix when the result equals the input. Calling Mix6
 * directly continues the counter from where the last run left it.
 */
using System;
using System.Collections;
using UnityEngine;

public class WordMixer
{
	private struct CharItem
	{
		public int id;

		public char c;

		public bool mixed;
	}

	private static int iteration = 0;

	public static string Mix(string word)
	{
		word = word.ToLower();
		iteration = 0;
		return Mix6(word);
	}

	/// <summary>
	/// Slides a three-letter window over source and reports whether any window appears in word; a
	/// source shorter than three letters never matches.
	/// </summary>
	private static bool checkWordSet(string word, string source)
	{
		bool found = false;
		char[] chars = new char[source.Length];
		source.CopyTo(0, chars, 0, source.Length);
		for (int i = 0; i < chars.Length - 2 && !found; i++)
		{
			string part = string.Empty;
			for (int j = 0; j < 3; j++)
			{
				part += chars[i + j];
			}
			if (word.Contains(part))
			{
				found = true;
			}
		}
		if (found)
		{
			PUBLIC.OutDebugWarning(">>> 3 in set: " + word);
		}
		return found;
	}

	/// <summary>
	/// Each of the first ceil(n/2) positions is swapped with a random position from about the
	/// middle onward. For five letters, positions 0, 1 and 2 are swapped with picks starting at
	/// index 2.
	/// </summary>
	public static string Mix6(string word)
	{
		iteration++;
		char[] chars = new char[word.Length];
		word.CopyTo(0, chars, 0, word.Length);
		for (int i = 0; i < Mathf.CeilToInt((float)chars.Length / 2f); i++)
		{
			int swapIndex = Mathf.FloorToInt((float)chars.Length / 2f + UnityEngine.Random.Range(0f, (float)chars.Length / 2f));
			char c = chars[i];
			chars[i] = chars[swapIndex];
			chars[swapIndex] = c;
		}
		string result = string.Empty;
		for (int j = 0; j < chars.Length; j++)
		{
			result += chars[j];
		}
		if (checkWordSet(result, word) && iteration < 5)
		{
			result = Mix6(word);
		}
		return result;
	}

	/// <summary>
	/// Reverses the word, then makes floor(n/3) random pair swaps, which may pick the same index
	/// twice.
	/// </summary>
	public static string Mix5(string word)
	{
		char[] chars = new char[word.Length];
		for (int i = 0; i < word.Length; i++)
		{
			chars[i] = word[word.Length - i - 1];
		}
		for (int j = 0; j < Mathf.FloorToInt((float)word.Length / 3f); j++)
		{
			int first = UnityEngine.Random.Range(0, chars.Length);
			int second = UnityEngine.Random.Range(0, chars.Length);
			char c = chars[first];
			chars[first] = chars[second];
			chars[second] = c;
		}
		string result = string.Empty;
		for (int k = 0; k < chars.Length; k++)
		{
			result += chars[k];
		}
		PUBLIC.OutDebugWarning(result + " v5 " + word);
		return result;
	}

	/// <summary>
	/// Draws letters without replacement; the last draw takes index 0, since only one letter
	/// remains.
	/// </summary>
	public static string Mix4(string word)
	{
		ArrayList letters = new ArrayList();
		for (int i = 0; i < word.Length; i++)
		{
			letters.Add(word[i]);
		}
		string result = string.Empty;
		for (int j = 0; j < word.Length; j++)
		{
			int index = 0;
			if (j < word.Length - 1)
			{
				index = UnityEngine.Random.Range(0, letters.Count);
			}
			PUBLIC.OutDebug(index + " of " + letters.Count);
			PUBLIC.OutDebug(letters[index]);
			char c = (char)letters[index];
			result += c;
			letters.RemoveAt(index);
		}
		if (result == word && word.Length > 1)
		{
			result = Mix(word);
		}
		PUBLIC.OutDebugWarning(result + " v4 " + word);
		return result;
	}

	/// <summary>
	/// Swaps each adjacent pair (abcde becomes badce, with an odd last letter left in place), then
	/// applies the same random swaps as Mix5.
	/// </summary>
	public static string Mix3(string word)
	{
		char[] chars = new char[word.Length];
		word.CopyTo(0, chars, 0, word.Length);
		for (int i = 0; i < chars.Length / 2; i++)
		{
			chars[i * 2] = word[i * 2 + 1];
			chars[i * 2 + 1] = word[i * 2];
		}
		for (int j = 0; j < Mathf.FloorToInt((float)word.Length / 3f); j++)
		{
			int first = UnityEngine.Random.Range(0, chars.Length);
			int second = UnityEngine.Random.Range(0, chars.Length);
			char c = chars[first];
			chars[first] = chars[second];
			chars[second] = c;
		}
		string result = string.Empty;
		for (int k = 0; k < chars.Length; k++)
		{
			result += chars[k];
		}
		PUBLIC.OutDebugWarning(result + " v3 " + word);
		return result;
	}

	/// <summary>
	/// For each position, tries up to n random indexes for one whose original letter differs, then
	/// swaps in the working copy. A position with no such pick is left as it is.
	/// </summary>
	public static string Mix2(string word)
	{
		char[] chars = new char[word.Length];
		for (int i = 0; i < word.Length; i++)
		{
			chars[i] = word[i];
		}
		for (int j = 0; j < word.Length; j++)
		{
			int swapIndex = -1;
			for (int k = 0; k < word.Length && swapIndex < 0; k++)
			{
				swapIndex = UnityEngine.Random.Range(0, word.Length);
				if (word[swapIndex] == word[j])
				{
					swapIndex = -1;
				}
			}
			if (swapIndex >= 0)
			{
				char c = chars[j];
				chars[j] = chars[swapIndex];
				chars[swapIndex] = c;
			}
		}
		string result = string.Empty;
		for (int l = 0; l < chars.Length; l++)
		{
			result += chars[l];
		}
		PUBLIC.OutDebugWarning(result + " vs2 " + word);
		return result;
	}

	/// <summary>
	/// Moves each randomly picked item out of mixed and reinserts it at a random position. Items
	/// are matched by id, so repeated letters stay distinct.
	/// </summary>
	public static string Mix1(string word)
	{
		ArrayList source = new ArrayList();
		ArrayList mixed = new ArrayList();
		for (int i = 0; i < word.Length; i++)
		{
			CharItem charItem = default(CharItem);
			charItem.id = i;
			charItem.c = word[i];
			charItem.mixed = false;
			CharItem item = charItem;
			source.Add(item);
			mixed.Add(item);
		}
		for (int j = 0; j < word.Length; j++)
		{
			int index = UnityEngine.Random.Range(0, source.Count);
			CharItem picked = (CharItem)source[index];
			int mixedIndex = getIndex(mixed, picked);
			if (mixedIndex >= 0)
			{
				source.RemoveAt(index);
				mixed.RemoveAt(mixedIndex);
				mixedIndex = UnityEngine.Random.Range(0, mixed.Count);
				mixed.Insert(mixedIndex, picked);
			}
		}
		string result = string.Empty;
		for (int k = 0; k < mixed.Count; k++)
		{
			string prefix = result;
			CharItem current = (CharItem)mixed[k];
			result = prefix + current.c;
		}
		if (result == word)
		{
			result = Mix(word);
		}
		PUBLIC.OutDebugWarning(result + " v1 " + word);
		return result;
	}

	private static int getIndex(ArrayList array, CharItem item)
	{
		int result = -1;
		for (int i = 0; i < array.Count; i++)
		{
			if (((CharItem)array[i]).id == item.id)
			{
				result = i;
			}
		}
		return result;
	}
}
