/*
 * Draws integers from a range without repeats until every value has been used, then refills the
 * pool. The range runs from minValue inclusive to maxValue exclusive, and an empty or reversed
 * range holds only 0.
 */
using System;
using System.Collections;
using UnityEngine;

public class Randomizer
{
    private ArrayList array;
    private int minValue = -1;
    private int maxValue = 1;
    private int lastValue = -1;

    public Randomizer (int count)
    {
        minValue = 0;
        maxValue = count;
        Reset ();
    }

    public Randomizer (int minValue, int maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
        Reset ();
    }

    public void Reset()
    {
        array = new ArrayList();

        if(minValue < maxValue)
        {
            for (int i = minValue; i < maxValue; i++) 
            {
                array.Add(i);
            }
        }else{
            array.Add(0);
        }
    }

    private int getRandom()
    {
        int posArray = UnityEngine.Random.Range(0, array.Count);
        int posValue = (int)array[posArray];
        array.RemoveAt(posArray);

        // The pool is refilled right after the last value is taken, so a draw never sees an empty
        // list.
        if (array.Count<1)
            Reset();

        return posValue;
    }

    public int GetRandom ()
    {
        int value = getRandom ();
        // A value equal to the previous result is drawn again once, and the second draw is kept
        // whatever it is.
        if (value == lastValue)
        {
            value = getRandom ();
        }

        lastValue = value;
        return value;
    }
}
