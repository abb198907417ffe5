/*
 * Popup that asks for the sum of a random two-digit and one-digit number, and runs a success
 * action only when the typed digits match. EnterCode creates one shared instance on first use and
 * calls Init, which stores both callbacks and makes cancel the default kill action. Digit buttons
 * append to the input up to the answer's length, and BS removes the last digit. OK either switches
 * the kill action to success and closes, or plays a sound and asks a new question.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class MenuEnterCode : Menu {
    private System.Action onCorrectAction;
    private System.Action onCancelAction;

    private ObjectText txtQuestion;
    private ObjectText txtEnter;
    private string strAnswer;
    private string strEnter;
    GameObject[] objNumbers;
    Vector3 basePos;
    /// <summary>
    /// Shared instance made by the first EnterCode call and reused afterwards.
    /// </summary>
    private static MenuEnterCode menuEnter = null;

    public AudioClip audioWrong;

    public void Init(Action onCorrectAction, Action onCancelAction, string title)
    {
        this.onCorrectAction = onCorrectAction;
        this.onCancelAction = onCancelAction;
        // Cancel is the default, so any close except a correct OK ends with onCancelAction.
        this.onKillAction = onCancelAction;
        if (title != null)
            SetText("txt-title", title);
    }

    /// <summary>
    /// Pads with dashes to the answer's length: answer "55" and input "5" show "5-".
    /// </summary>
    void outEnter(string str)
    {
        string t = str;
        for (int j = str.Length; j < strAnswer.Length; j++)
            t += "-";
        txtEnter.setTextAll(t);
        txtEnter.redraw();
    }

    void resetQuestion()
    {

        // x is 11 to 99 and y is 1 to 9 (upper bounds exclusive), so the answer has two or three
        // digits, e.g. 47+8 gives "55".
        int x = UnityEngine.Random.Range(11, 100);
        int y = UnityEngine.Random.Range(1,10);
        strAnswer = (x + y).ToString();
        strEnter = string.Empty;
        outEnter(strEnter);
        txtQuestion.setTextAll(x.ToString() + "+" + y.ToString() + " =");
        txtQuestion.redraw();
        

    }

    protected override void init()
    {
        txtQuestion = findWithNameDeep("txt-question").GetComponent<ObjectText>();
        txtEnter = findWithNameDeep("txt-enter").GetComponent<ObjectText>();
        resetQuestion();        
        initButtons();
        Menu.attachTapAction(gameObject, "OK",onOk);
        Menu.attachTapAction(gameObject, "BS", onBs);
    }

    void initButtons()
    {        
        objNumbers = new GameObject[10];
        for (int k = 0; k < 10; k++)
        {
            // Digit buttons are children named 0 to 9, and the array index doubles as the digit
            // value.
            objNumbers[k] = findWithNameDeep(k.ToString());
            TouchObject to = objNumbers[k].GetComponent<TouchObject>();
            if(to==null)
                to=objNumbers[k].AddComponent<TouchObject>();
            to.onTapActionExternId = onNumber;
        }
    }
    /// <summary>
    /// Maps the tapped object's instance id back to its digit, or -1 if it is not a digit button.
    /// </summary>
    int getNumber(int id)
    {
        for (int k = 0; k < objNumbers.Length; k++)
            if (objNumbers[k].GetInstanceID() == id)
                return k;
        return -1;

    }

    void onNumber(int id)
    {        
        int v = getNumber(id);
        if (v >= 0 && v <= 9)
        {
            // Input stops at the answer's length.
            if (strEnter.Length < strAnswer.Length)
            {
                strEnter += v.ToString();
                outEnter(strEnter);
            }
        }
    }
    void onOk()
    {
        Debug.Log(strEnter + " vs " + strAnswer);
        // On a wrong answer, a new question replaces the old one and the input is cleared.
        if (strEnter == strAnswer)
        {
            onKillAction = onCorrectAction;
            Close();
        }
        else
        {
            playAudio(audioWrong);
            resetQuestion();
        }
    }
    void onBs()
    {
        if (strEnter.Length > 0)
        {
            strEnter = strEnter.Remove(strEnter.Length - 1);
        }
        outEnter(strEnter);
    }

    protected override void onClose()
    {
        if (onCancelAction != null)
            onCancelAction();
        base.onClose(); 
    }

    public static void EnterCode(Action onSuccess,Action onCancel, string title)
	{
		if (menuEnter == null)
			menuEnter = PUBLIC.GetMenu ("MENU-ENTER-CODE", Camera.main.transform,3.0f)
				.GetComponent<MenuEnterCode> ();

		menuEnter.Init (onSuccess, onCancel,title);

        menuEnter.Activate();
	}
}
