/*
 * Touch object that, when tapped, passes its GameObject instance id, animator and trigger name to
 * onTap if a callback is set.
 */
using UnityEngine;
using System;

public class GameActionsButton : TouchObject 
{
    public Animator animator;
    public string actionTrigger;

    public AudioClip audioSuccess;
    public AudioClip audioWrong;

    public System.Action<int, Animator, string> onTap = null;

    protected override void onTapAction()
    {
        if (this.onTap != null)
        {
            this.onTap(this.gameObject.GetInstanceID(), this.animator, this.actionTrigger);
        }
    }
}
