/*
 * Runs the start screen: the first button press picks the level that closing should open (the last
 * main level when anything is solved, otherwise main level 0) and closes the screen.
 */
using UnityEngine;

public class GameStart : Game {

	private bool startGame;
	
	protected override void Init(){
		Menu.attachTapAction(gameObject,"button-start",onStart);
		PUBLIC.DARKNESS.setAlpha(0);
	}
	protected override void StartGame(){
		SoundStartPlay();
	}
	private void onStart(){
		if(!startGame){
			startGame=true;
			if(ACCOUNT.GetSolvedNumber()>0){
				int n=LEVELS.GetLastLevelIndex(GameType.MAIN);
				if(n>=0){
					this.onKillMessage="MESSAGE_OPEN_GAME:"+LEVELS.GetLevel(GameType.MAIN,n).id;
				}else{
					this.onKillMessage=MESSAGE_MAIN_MENU;
				}
			}else{
				this.onKillMessage="MESSAGE_OPEN_GAME:"+LEVELS.GetLevel(GameType.MAIN,0).id;
				FLURRY.levelComplete("start",1,0);
			}
			Close();
		}
	}
}
