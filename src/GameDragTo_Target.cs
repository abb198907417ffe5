/*
 * Drop target for GameDragTo: Activate, called on a correct drop, fetches an Animator from the
 * same object if none is assigned, fires actionTrigger and sets the flag that GameDragTo's Count
 * reads.
 */
using UnityEngine;

public class GameDragTo_Target : MonoBehaviour 
{
    public GameObject item;
    public string actionTrigger = "action";
	public Animator actionAnimator;
	public AudioClip actionAudio;
    //------------------------------
    bool isActivated = false;
    //------------------------------
    public bool IsActivated() { return this.isActivated; }
    //------------------------------
    public void Activate()
    {
        if (this.actionAnimator == null)
            this.actionAnimator = GetComponent<Animator>();
        if (this.actionAnimator != null)
            this.actionAnimator.SetTrigger(this.actionTrigger);
        this.isActivated = true;
    }
}
