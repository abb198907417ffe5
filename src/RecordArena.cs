/*
 * Serializable arena definition with its scene, required stars, awards and per-star times.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordArena
{
    public string id;
    public string visual;
    public uint requireStars;
    public RecordAward [] awards;
	public uint[] time_per_star;

	public RecordArena(){}

    public RecordAward getAward(int stars)
    {
       // Stars count from 1: one star reads awards[0], and zero stars or more stars than there are
       // awards return null.
       int index =  stars - 1;
        if (awards == null ||
            index < 0 || index > (awards.Length - 1))
        {
            return null;
        }
        else
        {
            return awards[index];
        }
    }
    
    public string getSceneName()
    {
        return visual;
    }
}
