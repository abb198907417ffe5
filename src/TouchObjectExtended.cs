/*
 * Picks each tap's sound from audioActions. onTapAction assigns the current index's clip, then
 * advances the index in order or at random, stepping forward again after repeated picks.
 */
using UnityEngine;
using System;

public class TouchObjectExtended:TouchObject{
	public AudioClip[] audioActions;
	public bool random;
	
	int count;
	int n;
	override protected void onTapAction(){
		if(audioActions!=null && audioActions.Length>0){
			audioAction = audioActions[n];
			if(random){
				n = UnityEngine.Random.Range(0,audioActions.Length);
			}else{
				n = incN(n);
			}
			if(n == lastN){
				count++;
				if(count >= 2){//try three times
					n = incN(n);
					count = 0;
				}
			}
			lastN = n;
		}

	}
	int lastN=-1;
	int incN(int n){
		n++;
		if(n >= audioActions.Length){
			n =0;
		}
		return n;
	}
}
