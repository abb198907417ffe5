/*
 * Cycles a SpriteTextureMap2D through the pictures named in stateNames on each tap while the
 * component is enabled, wrapping to the first. Messages equal to onTapMessage plus -OFF or -ON set
 * state 0 or 1 directly. Any state above 0 counts as pressed.
 */
using UnityEngine;

public class ObjectButtonSprite : TouchObject {
    public string[] stateNames = new string[] { "off", "on" };	// имена префабов со спрайтами по умолчанию
	private SpriteTextureMap2D spr;
    private int stateNum;										// последний номер спрайта

    void Awake() {
		spr = gameObject.GetComponent<SpriteTextureMap2D>();
	}

	protected override void onTapAction() {
		if (enabled) {
			updateState();
		}
    }

    // меняет состояние для нового (+1)
    private void updateState()
    {
		setState(stateNum+1);
    }

	private void setState(int n) {
		stateNum = n;
        // Only the top end wraps: with two names, state 2 becomes 0.
        if (stateNum >= stateNames.Length)
        {
            stateNum = 0;
        }
		spr.setPictureName(stateNames[stateNum]);
    }

    // проверка состояния кнопки
    public bool isPressed()
    {
        bool pressed = false;
        if (stateNum > 0)
        {
            pressed = true;
        }
        return pressed;
    }

	public int GetState() {
		return stateNum;
	}

	protected override void CatchMessage(string message) {
		// Both checks run, and each compares against onTapMessage with a fixed suffix.
		if (message==onTapMessage+"-OFF") {
			setState(0);
		}
		if (message==onTapMessage+"-ON") {
			setState(1);
		}
	}
		
    private void deleteState(GameObject obj)
    {
        ObjBase.Delete(obj);
    }
}
