/*
 * Serializable pair of a weapon id and a count.
 */
using System;
using UnityEngine;

[Serializable]
public class Weapon
{
    public string id;
    public uint count;

    public Weapon()
    {}
}
