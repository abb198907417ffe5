using System;
using UnityEngine;

/// <summary>
/// Hands the sled runner's collisions on to GameBobsley, since the engine sends them only to the
/// runner's own object.
/// </summary>
public class GameBobsley_Runner : MonoBehaviour
{
    public Action<Collision> onCollisionEnter;
    public Action<Collision> onCollisionExit;

    void OnCollisionEnter(Collision collision)
    {
        if (onCollisionEnter != null) onCollisionEnter(collision);
    }

    void OnCollisionExit(Collision collision)
    {
        if (onCollisionExit != null) onCollisionExit(collision);
    }
}
