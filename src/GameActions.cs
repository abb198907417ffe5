/*
 * Level in which a set of buttons must be tapped in list order. Init wires each button's tap to
 * OnButton, shuffles their positions and sets up the fail bar and interface for maxFailCount
 * mistakes. A right tap shrinks the button, fires its animator trigger and advances curr_n; a
 * wrong tap adds a fail. Stars come from failCount rather than time, and the win reports the
 * number of mistakes after finishDelay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameActions : Game 
{
    public List<GameActionsButton> buttons;

    public ProgressBar progressFail;

    int curr_n;
    int failCount;

    public int maxFailCount = 3;
    public float finishDelay = 2.0f;

    /// <summary>
    /// Highest fail count that still earns the given stars: with maxFailCount 3, three stars allow
    /// 0, two allow 1, one allows 2.
    /// </summary>
    int CalcFails(int stars)
    {
        if (stars == 3)
        {
            return 0;
        }
        else if (stars == 2)
        {
            return 1;
        }
        else if (stars == 1)
        {
            return this.maxFailCount - 1;
        }
        else
        {
            return this.maxFailCount;
        }
    }

    protected override int currStars()
    {
        if (this.failCount <= CalcFails(3))
        {
            return 3;
        }
        else if (this.failCount <= CalcFails(2))
        {
            return 2;
        }
        else if (this.failCount <= CalcFails(1))
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    
    protected override void Init()
    {
        foreach (GameActionsButton button in this.buttons)
        {
            button.onTap = OnButton;
        }

        // Only positions are swapped, so list order, which is the tap order, stays the same while
        // the layout changes.
        for (int i = 0; i < this.buttons.Count; i++)
        {
            int j = UnityEngine.Random.Range(0, this.buttons.Count);
            Vector3 vTmp = this.buttons[i].transform.localPosition;
            this.buttons[i].transform.localPosition = this.buttons[j].transform.localPosition;
            this.buttons[j].transform.localPosition = vTmp;
        }

        this.progressFail.Init(this.maxFailCount, this.maxFailCount);
        this.interFace.InitStars(3, 2, 1);
        this.interFace.SetProgressCircle(this.maxFailCount);
    }

    int GetIndex (int id)
    {
        for (int i = 0; i < this.buttons.Count; i++)
        {
            if (this.buttons[i].gameObject.GetInstanceID() == id)
            {
                return i;
            }
        }

        return -1;
    }

    private void OnButton(int id, Animator animator, string trigger)
    {
        if (!this.started || this.finished)
        {
            return;
        }

        int index = GetIndex(id);
        GameActionsButton button = this.buttons[index];

        // Taps on buttons already done are ignored.
        if (index < this.curr_n)
        {
            return;
        }

        if (index == curr_n)
        {
            this.playAudio(button.audioSuccess);

            iTween.ScaleTo(button.gameObject, Vector3.zero, 1.0f);

            animator.SetTrigger(trigger);

            this.curr_n++;
        }
        else
        {
            this.playAudio(button.audioWrong);

            this.failCount++;
            this.progressFail.SetCount(this.maxFailCount - this.failCount);
            this.interFace.SetProgressCircle(this.maxFailCount - this.failCount);
        }

        // Reaching the fail limit fails at once; otherwise tapping every button sets finished and
        // wins after finishDelay.
        if (this.failCount >= this.maxFailCount)
        {
            this.GameFail();
        }
        else if (this.curr_n >= this.buttons.Count)
        {
            this.finished = true;
            this.StartCoroutine(IEWin(this.finishDelay));
        }
    }

    IEnumerator IEWin(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.GameWin(this.currStars(), "mistakes", this.failCount);
    }
}
