/*
 * Two-state button that swaps the SpriteTextureMap2D picture and the font type of a child
 * ObjectText named txt. Taps flip the state, apply it and then call onTap.
 */
using UnityEngine;

public class ObjectButtonText : ObjectButtonClass {
	public string		buttonOn;
	public string		buttonOff;
	public FONT.FontType typeOn = FONT.FontType.BASE;
	public FONT.FontType typeOff = FONT.FontType.BASE;
	
	private SpriteTextureMap2D	button;
	private ObjectText			txt;
	private bool 				stateOn;

	void Start () {
		stateOn = onAwakeOn;
		button = gameObject.GetComponent<SpriteTextureMap2D>();
		// Fails when no txt child is found, since GetComponent is called on the lookup result.
		txt = findWithNameDeep("txt").GetComponent<ObjectText>();
		SetState(stateOn);
	}

	public override void SetState(bool on) {
		stateOn = on;
		if (button!=null && txt!=null) {
			if (on) {
				button.setPictureName(buttonOn);
				txt.setFontType(typeOn);
				txt.redraw();
			} else {
				button.setPictureName(buttonOff);
				txt.setFontType(typeOff);
				txt.redraw();
			}
		} else {
			// Before Start has found both components, the state is only kept in onAwakeOn.
			onAwakeOn = on;
		}
	}

	public override bool GetState() {
		return stateOn;
	}

	protected override void onTapAction() {
		stateOn = !stateOn;
		SetState(stateOn);
		onTap();
	}

}
