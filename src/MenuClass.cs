/*
 * Helpers shared by menus for filling named child objects: price tags, sprite pictures, texts and
 * button actions. Each helper looks up children by name under a parent (this object for the
 * instance overloads) and applies the change to every match. A plain string is wrapped in a
 * StringLocalized with the same value for ru and en.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;



    
public class MenuClass : ObjBase {


	protected   void SetPrice(string objName, Money money)
	{
        SetPrice(gameObject,objName, money);
    }

    /// <summary>
    /// The coin picture and the text follow real when real is positive, and ingame otherwise. For
    /// example, ingame 50 and real 2 show 2 with coin-real.png. With both zero, the text is left
    /// unchanged.
    /// </summary>
    public static void SetPrice(GameObject objParent, string objName,Money money)
    {
        GameObject obj=ObjBase.findWithNameDeep(objParent, objName);

        PUBLIC.OutDebug("set price: objParent=" + obj + " objName=" + objName);

        GameObject spObj = ObjBase.findWithNameDeep(obj, "coin");
        if (spObj != null)
        {
            string pic="coin-ingame.png";            
            if(money.real>0)
                pic="coin-real.png";
            spObj.GetComponent<SpriteTextureMap2D>().setPictureName(pic);
        }
        if(money.ingame>0)
             SetText(obj, "txt", money.ingame.ToString());
        if(money.real>0)
            SetText(obj, "txt", money.real.ToString());
    }
    public static void SetPicture(GameObject objParent, string objName,string picName)
    {
        GameObject[] objs = ObjBase.findWithNameDeepSet(objParent, objName);
        if (objs != null)
        {
            foreach (GameObject obj in objs)
            {
                SpriteTextureMap2D sp = obj.GetComponent<SpriteTextureMap2D>();
                sp.setPictureName(picName);
            }
        }        

    }
    protected   void SetPicture(string objName, string picName)
    {
        SetPicture(gameObject, objName, picName);
           
    }

    protected   void SetText(string objName, int val)
	{
		SetText(objName, val.ToString ());
	}

	protected   void SetText(string objName, string str)
	{
        SetText(gameObject, objName, str);
	}

    public static void SetText(GameObject objParent, string objName, string str)
    {
        // Null becomes empty text, so the objects stay shown instead of being hidden as the
        // StringLocalized overload does for null.
        if (str == null)
            str = string.Empty;
        SetText(objParent, objName, new StringLocalized() { ru = str, en = str });

    }

    /// <summary>
    /// Matches with an ObjectText are shown and redrawn. Matches without one, or every match when
    /// strLoc is null, are hidden.
    /// </summary>
    public static void SetText(GameObject objParent, string objName, StringLocalized strLoc)
    {
        if (objParent != null)
        {
            GameObject[] objs = ObjBase.findWithNameDeepSet(objParent, objName);
            if (objs != null)
            {
                foreach (GameObject obj in objs)
                {
                    ObjectText ot = obj.GetComponent<ObjectText>();
                    if (strLoc != null && ot != null)
                    {
                        obj.SetActive(true);
                        ot.setText(strLoc);
                        ot.redraw();
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }
    }
    public static void SetText(GameObject objParent, string objName, string str,FONT.FontType fontType)
    {
        GameObject[] objs = ObjBase.findWithNameDeepSet(objParent, objName);
        if (objs != null)
        {
            foreach (GameObject obj in objs)
            {
                ObjectText ot = obj.GetComponent<ObjectText>();
                ot.setTextAll(str);
                // The font changes only when the current font is neither NONE nor GLOW_WHITE;
                // those keep their font while the text changes.
                if (ot.FontType!=FONT.FontType.NONE && ot.FontType!=FONT.FontType.GLOW_WHITE)
                    ot.setFontType(fontType);
                ot.redraw();
            }
        }
    }

    protected GameObject[] setButton(string buttonName, Action action)
	{
		GameObject[] buttons = findWithNameDeepSet (buttonName);
		if (buttons != null) {
			foreach (GameObject button in buttons)
				button.GetComponent<TouchObject> ().onTapActionExtern = action;
		}
		return buttons;
	}

	/// <summary>
	/// Stores a tap message on each matching button's TouchObject instead of an action.
	/// </summary>
	protected GameObject[] setButton(string buttonName, string message)
	{
		GameObject[] buttons = findWithNameDeepSet (buttonName);
		if (buttons != null) {
			foreach (GameObject button in buttons)
				button.GetComponent<TouchObject> ().onTapMessage = message;
		}
		return buttons;
	}
}
