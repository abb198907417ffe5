/*
 * Yes/no dialog: each button stores its callback as the kill action and closes, so the callback
 * runs only after the closing animation ends.
 */
using System;
using UnityEngine;


public class MenuSubmit : Menu {

    protected override void init()
    {
		attachTapAction (gameObject,"button-yes", onYes);
		attachTapAction (gameObject, "button-no", onNo);
    }

    void onYes()
    {
        onKillAction = actionSubmit;
        Close();
    }

    void onNo()
    {
        onKillAction = actionDecline;
        Close();
    }

    private System.Action actionSubmit;
    private System.Action actionDecline;
    public void Init(System.Action actionSubmit, System.Action actionDecline)
    {
        this.actionSubmit = actionSubmit;
        this.actionDecline = actionDecline;
    }
}
