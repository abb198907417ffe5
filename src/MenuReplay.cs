/*
 * End-of-level menu that shows up to three stars and offers replay and next actions, each run
 * after the menu has closed. Init stores the actions, sets the stars and lays out the buttons.
 */
using System;
using UnityEngine;


public class MenuReplay : Menu {

    System.Action actionReplay;
    System.Action actionNext;
    GameObject buttonReplay;
    GameObject buttonNext;

    protected override void init()
    {
        Debug.Log(name);
    }

    public void Init(int stars, Action actionReplay, Action actionNext)
    {
        this.actionReplay = actionReplay;
        this.actionNext = actionNext;
        setStars(stars);
        setButtons();
        
    }
    void setButtons()
    {
        if(buttonReplay==null)
            buttonReplay=findWithNameDeep("button-replay");
        if (buttonNext == null)
            buttonNext = findWithNameDeep("button-next");
        // Without a replay action, the replay button is hidden and next is moved to x=0. Otherwise
        // next is placed at the mirror image of replay's x.
        if (actionReplay == null)
        {
            buttonReplay.SetActive(false);
            buttonNext.transform.position += buttonNext.transform.position.x* Vector3.left;
        }
        else
        {
            buttonReplay.SetActive(true);
            Vector3 vp = buttonReplay.transform.position;
            vp.x = -vp.x;
            buttonNext.transform.position = vp;
        }
    }
    void setStars(int stars)
    {
        for (int k = 0; k < 3; k++)
        {
            GameObject obj = findWithNameDeep("star-" + (k + 1));
            if (obj != null)
            {
                SpriteTextureMap2D sp = obj.GetComponent<SpriteTextureMap2D>();
                if (sp != null)
                {
                    string picName = "star-full.png";
                    // Stars above the count are empty: stars=2 fills star-1 and star-2 and empties
                    // star-3.
                    if (k + 1 > stars)
                        picName = "star-empty.png";
                    sp.setPictureName(picName);
                }

            }
        }
    }
    
    /// <summary>
    /// Overridden so that no replay message is sent; only the stored action runs after closing. A
    /// null action leaves onKillAction as it was.
    /// </summary>
    protected override void onReplay()
    {
        if(actionReplay!=null)
        onKillAction=actionReplay;
        Close();
    }
    protected override void onNext()
    {
        if (actionNext != null)
            onKillAction = actionNext;
        Close();
    }
}
