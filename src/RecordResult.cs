/*
 * Serializable result for one scene: stars earned, fails in a row and the first win time.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordResult
{
	public string scene_id;
	public int stars;
	public int fails_inrow;
	public long first_win_time;


	public RecordResult(){ }

	public override string ToString()
	{
		return "RecordResult[ scene_id=" + scene_id + ", stars=" + stars + "]";
	}
}
