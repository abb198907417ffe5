/*
 * Serializable reward made of money, an item with its count, and a score; ToString leaves out the
 * score.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordAward
{
    public Money money;
    public string item_id;
    public uint item_count;
    public int score;

	public RecordAward(){}

	public override string ToString()
	{
		return "RecordAward[ money=" + money.ToString() + ", item_id=" + item_id + ", item_count=" + item_count + " ]";
	}
}
