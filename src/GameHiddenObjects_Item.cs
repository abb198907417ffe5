/*
 * Holds the take animation and sound that GameHiddenObjects uses for this item.
 */
using UnityEngine;

public class GameHiddenObjects_Item : TouchObject
{
	public AnimationClip takeAnimationClip;
	public AudioClip takeAudioClip;
}
