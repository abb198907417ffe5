/*
 * Holds an array of animation clips together with a Randomizer instance.
 */
using UnityEngine;

internal class AnimationData {
	
	public AnimationClip[] clips;
	public Randomizer rnd;
	
	public AnimationData() {
	}
	
}
