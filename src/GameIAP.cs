/*
 * Shows the purchase screen with buy, restore, watch-ad and close buttons. Buy and restore first
 * pass a parental code entry, then freeze the screen and darken it before the store call starts.
 * Store results come back as string messages in CatchMessage_This, which either unlocks and moves
 * on or lifts the darkness and unfreezes. Each exit sets onKillMessage before Close, naming either
 * the next level or the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameIAP : Game
{
	GameObject buttonIAP;
	GameObject buttonRestore;
    GameObject buttonExit;
    GameObject buttonAds;

	#region System 

	private static Dictionary<string, int> fo;

	#endregion

	#region Inits
	protected override void Init(){
        // The page index is hidden while this screen is open and shown again in OnDestroy.
        if (Game.pageIndex != null)
            Game.pageIndex.SetActive(false);

		buttonIAP 		= findWithNameDeep("button-iap");
		buttonRestore   = findWithNameDeep("button-restore");
        buttonAds = findWithNameDeep("button-ads");

        buttonExit = findWithNameDeep("button-close");

        buttonIAP.GetComponent<TouchObject>().onTapActionExtern = onBuy;
		buttonRestore.GetComponent<TouchObject>().onTapActionExtern = onRestore;

        buttonExit.GetComponent<TouchObject>().onTapActionExtern = onExit;
		buttonAds.GetComponent<TouchObject>().onTapActionExtern = onAds;
        
		string price 	= getPrice();

		if(price!=null)
		MenuClass.SetText(gameObject,"txt-cost", price);
		

		// The restore button is always hidden here.
		buttonRestore.SetActive(false);

        if (!HasMoreAdsLevels())
        {
            // Subtracting the button's own x moves it to x 0; for example, x 3 becomes 0.
            buttonIAP.transform.position += (buttonIAP.transform.position.x * Vector3.left);
            buttonAds.SetActive(false);
        }
	}

    bool HasMoreAdsLevels()
    {
        // True while the unlocked level count is below any threshold in FREE_LEVELS_COUNTS.
        for (int i = 0; i < ACCOUNT.FREE_LEVELS_COUNTS.Length; i++)
        {
            if (ACCOUNT.GetLevelsUnlocked() < ACCOUNT.FREE_LEVELS_COUNTS[i])
                return true;
        }
        return false;
    }

	public override void Go(){
		base.Go();

		SoundStartPlay();
	}

	//Destroy
	private void OnDestroy(){
        if (Game.pageIndex != null)
            Game.pageIndex.SetActive(true);

	}
	#endregion
	

	#region Functins

	string getPrice()
	{
		string price = null;

        price = IAB.GetProductPrice("mobi.fenvanex.summer.full");

        // Removes whole-unit decimals, so "4.00" and "4,00" both become "4".
        price = price.Replace(".00", string.Empty);
        price = price.Replace(",00", string.Empty);
		
		Debug.Log("GameIAP.getPrice="+price);
		return price;
	}

	void setButton(string buttonName,Action action)
	{
		GameObject button = findWithNameDeep(buttonName);
		// Binds the touch action, not the tap action, and only if the button is found.
		if(button!=null)
			button.GetComponent<TouchObject>().onTouchActionExtern=action;

	}

	#endregion



	#region Events 
    void startPurchase()
    {
        IAB.Purchase("mobi.fenvanex.summer.full");
    }

    void startRestore()
    {
        IAP.RestorePurchase("mobi.fenvanex.summer.full");
    }

    void onAds()
    {
        onAdsGo();
        
    }

    void onAdsGo()
    {
        // With no rewarded video available, completion runs at once with reward 0.
        if (BANNER.HasRewardedVideo())
            BANNER.ShowRewardedVideo(onAdsComplete);
        else
            onAdsComplete(0);
    }

    void onAdsComplete(int reward)
    {
        BANNER.Create();
        
        // Unlocks up to one past the last MAIN level index, or the MAIN level count plus one when
        // that index is negative, then moves on.
        int index = LEVELS.GetLastLevelIndex(GameType.MAIN);
        if (index >=0)
        {
            ACCOUNT.UpdateLevelsUnlocked(index+1);
        }
        else
        {
            ACCOUNT.UpdateLevelsUnlocked(LEVELS.GetLevelsCount(GameType.MAIN) + 1);
        }

        onNextLevel();
    }

    void onBuy()
    {
        string message = RecordLocalization.getStringLoc("parent-control").getString();

        // The purchase starts only after the code is entered; null is passed as the second
        // callback.
        MenuEnterCode.EnterCode(onBuyGo, null, message);
    }

    void onBuyGo()
    {
        // Freezing comes before the darkness, and onFail undoes both in reverse order.
        freeze();
        PUBLIC.riseDarkness(startPurchase);
    }

    void onRestore()
    {
        string message = RecordLocalization.getStringLoc("parent-control").getString();

        MenuEnterCode.EnterCode(onRestoreGo, null,message);
    }

    void onRestoreGo()
    {
        freeze();
        PUBLIC.riseDarkness(startRestore);
    }
		    
    void onFail()
    {
        PUBLIC.downDarkness(unfreeze);
    }
	
    void onSuccess()
    {
        // Purchase and restore both restore the levels and mark the account full before moving on.
        LEVELS.RestoreLevels();
        ACCOUNT.SetFull();
        
        onNextLevel();
    }

    void onNextLevel()
    {
        // Opens the level after closedPageId when one exists, otherwise the main menu.
        RecordLevel level = LEVELS.GetNextLevel(Game.closedPageId);
        if (level != null)
            onKillMessage = "MESSAGE_OPEN_GAME:" + level.id;
        else
            onKillMessage = Game.MESSAGE_MAIN_MENU;

        Debug.Log("GameIAP --- onSuccess: "+ onKillMessage);
        Close();
    }

	void onExit()
    {
        onKillMessage = MESSAGE_MAIN_MENU;
        Close();
    }

    
    #endregion

    protected override void onAndroidEscape()
    {
        Debug.Log("onAndroidEscape");
        onExit();
    }

    protected override void CatchMessage_This(string message)
    {
        Debug.Log("GameIAP --- CatchMessage: " + message);


        // Restore and purchase outcomes share handlers; other messages are ignored.
        switch (message)
        {
            case "IAP_RESTORE_COMPLETE":
                onSuccess();
                break;
            case "IAP_PURCHASE_COMPLETE":
                onSuccess();
                break;
            case "IAP_PURCHASE_FAILED":
                onFail();
                break;
            case "IAP_RESTORE_FAILED":
                onFail();
                break;
        }
    }
}
