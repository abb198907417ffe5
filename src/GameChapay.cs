/*
 * Runs a flick board game: the player drags from one of their own pieces and releases to shoot it
 * the opposite way, pieces knock each other around under physics, and a piece touching a
 * border-tagged object is removed. Init wraps each child of the two item containers in a
 * GameChapay_Item whose callbacks lead back here, and builds a dotted aim trace. Update_This
 * follows the drag of the selected piece and throws it on release; onItemOut removes pieces and
 * updates the bars, and checkFinish ends the game when either side is empty, losing if it is the
 * player's side.
 */
using System;
using UnityEngine;

public class GameChapay : Game
{
	 public string myItemsContainer = "ITEMS-MY";
	 public string enemyItemsContainer = "ITEMS-ENEMY";
	 public string borderTag = "OBSTACLE";

	 public GameObject dotProto;

	 public float maxForce = 10.0f;
	 public float maxDragDist = 300;
	 public float maxTraceLenght = 500;

	 public float maxMoveTime = 3.0f;

	 public AudioClip onBumpAudio;
	 public AudioClip onMyOutAudio;
	 public AudioClip onEnemyOutAudio;

	 public string onEnemyOutMessage;

        public string progressBarName = "PROGRESS";
        public string progressFailName = "PROGRESS-FAIL";

        /// <summary>
        /// Index in itemsMy of the piece being aimed, or -1.
        /// </summary>
        private int currItemIndex = -1;
		/// <summary>
		/// Index of the piece thrown and still moving, or -1; while set, no new piece can be
		/// selected and finish checks wait for onItemStop.
		/// </summary>
		int throwItemIndex = -1;

		private GameObject trace;
		/// <summary>
		/// Removed pieces leave null slots, so Length stays the starting count.
		/// </summary>
		GameChapay_Item[] itemsMy;
		GameChapay_Item[] itemsEnemy;

		/// <summary>
		/// NULL_VECTOR2 means no touch recorded.
		/// </summary>
		private Vector2 startTouchPos = TouchObject.NULL_VECTOR2;
		private Vector2 lastTouchPos = TouchObject.NULL_VECTOR2;

        private ProgressBar progressBar;
        private ProgressBar progressFail;

	 /// <summary>
	 /// Stars from surviving own pieces: all give 3, one lost gives 2, any left gives 1.
	 /// </summary>
	 protected override int currStars ()
        {
            var j = 0;
            var n = itemsMy.Length;
            for (int i = 0; i < n; i++)
            {
                if (itemsMy[i] != null)
                {
                    j++;
                }
            }

            if (j == n)
            {
                return 3;
            }

            if (j == n - 1)
            {
                return 2;
            }

            if (j > 0)
            {
                return 1;
            }

            return 0;
        }

        protected override void Init()
        {
		  itemsMy = getItemsList(myItemsContainer, onItemTouch, onItemStop, onItemOut);
		  // Enemy pieces get no touch or stop callbacks, so they can't be aimed and only report
		  // bumps and leaving.
		  itemsEnemy = getItemsList(enemyItemsContainer, null, null, onItemOut);
		  trace = initTrace(10, 1.0f, 0.5f);

		  trace.SetActive(false);

            var count = getItemsCount(itemsMy);

            interFace.InitStars(count, 2.0f, 1.0f);
            interFace.SetProgressCircle(count, count);

            progressBar = findWithNameDeep (progressBarName).GetComponent<ProgressBar> ();
				// The main bar counts removed enemies; the fail bar counts surviving own pieces,
				// starting full.
				progressBar.Init (itemsEnemy.Length, 0.0f);

				progressFail = findWithNameDeep (progressFailName).GetComponent<ProgressBar> ();
				progressFail.Init (itemsMy.Length, itemsMy.Length);
		}

	  private GameObject initTrace(int n, float scaleMax, float scaleMin)
	  {
	          trace = new GameObject("TRACE");
	          trace.transform.parent = transform;

	          for (int i = 0; i < n; i++)
	          {
	                var obj = (GameObject)Instantiate(dotProto);
	                obj.transform.parent = trace.transform;
	                // Dot scale falls linearly from scaleMax to scaleMin along the trace; with 10
	                // dots, dot 0 has 1.0 and dot 9 has 0.5.
	                obj.transform.localScale = Vector3.one*(scaleMax + (scaleMin - scaleMax)*i/(n - 1));
	                RedrawSprite(obj);
	          }

	          return trace;
	  }

	  private GameChapay_Item[] getItemsList(string containerName, Action<int> onTouch, Action<int> onStop, Action<int> onOut)
	  {
	          var objs = PUBLIC.SortByIndex(ObjBase.GetChilds(gameObject, containerName));
	          var items = new GameChapay_Item[objs.Length];
	          for (int i = 0; i < items.Length; i++)
	          {
	                items[i] = objs[i].AddComponent<GameChapay_Item>();
	                items[i].Init(onItemBump, onOut, onStop, maxMoveTime, borderTag);
				items[i].onTouchActionExternId = onTouch;
	          }

	        return items;
	  }

	  private int getItemIndex(GameChapay_Item[] items, int id)
	  {
	        for (int i = 0; i < items.Length; i++)
	        {
			// Null slots are skipped, so removed pieces never match.
			if (items[i] != null && items[i].gameObject.GetInstanceID() == id)
	            {
                    return i;
	            }
	        }
            return -1;
	  }

	  private int getItemsCount(GameChapay_Item[] items)
	  {
	        int j = 0;
	        for (int i = 0; i < items.Length; i++)
	        {
	            if (items[i] != null)
	            {
	                j++;
	            }
	        }
	        return j;
	  }

	  private GameChapay_Item[] clearItem(GameChapay_Item[] items, int id, AudioClip onClearAudio)
	  {
	        int i = getItemIndex(items, id);
	        if (i >= 0)
	        {
	            ObjBase.Delete(items[i].gameObject);
	            items[i] = null;

	            playAudio(onClearAudio);
	        }
	        return items;
	  }

	  private void onItemTouch(int id)
	  {
            // A touch selects a piece only when none is being aimed or moving; enemy ids give -1
            // here.
            if ((currItemIndex < 0) && (throwItemIndex < 0))
            {
                currItemIndex = getItemIndex(itemsMy, id);
                Debug.Log("Touch: " + currItemIndex);
            }
	  }

	  private void onItemStop(int id)
	  {
            Debug.Log("stop");

	        throwItemIndex = -1;

	        checkFinish();
	  }

	  private void checkFinish()
	  {
	        if (!finished && started)
	        {
	           // An empty own side is checked first, so if both sides empty together the game is
	           // lost; mistakes are own pieces lost.
	           if (getItemsCount(itemsMy) < 1)
	           {
                  GameFail();
                  started = false;
	           }
	           else
	           if (getItemsCount(itemsEnemy) < 1)
	           {
	                GameWin(currStars(), "mistakes", itemsMy.Length - getItemsCount(itemsMy));
	                started = false;
	           }
	        }
	  }


	private void onItemBump(int id)
	{
            Debug.Log("bump");

            playAudio(onBumpAudio);
	}

	private void onItemOut(int id)
	{
        int i = getItemIndex(itemsMy, id);
        if (i >= 0)
        {
            // A removed own piece clears any aim or throw state pointing at it, since Update_This
            // indexes itemsMy by currItemIndex.
            if (i == throwItemIndex)
            {
                throwItemIndex = -1;
            }
            if (i == currItemIndex)
            {
                currItemIndex = -1;
                startTouchPos = TouchObject.NULL_VECTOR2;
                trace.SetActive(false);
            }
            itemsMy = clearItem(itemsMy, id, onMyOutAudio);
        }
        else
        {
            itemsEnemy = clearItem(itemsEnemy, id, onEnemyOutAudio);

            // The message name is set per scene and sent to the components on this object.
            SendMessage(onEnemyOutMessage);
        }

        interFace.SetProgressCircle(getItemsCount(itemsMy));
        interFace.SetStars(currStars());

        progressBar.SetCount(itemsEnemy.Length - getItemsCount(itemsEnemy));
	  progressFail.SetCount (getItemsCount(itemsMy));

            // While a throw is in flight the finish check is left to onItemStop, so the shot plays
            // out first.
            if (throwItemIndex < 0)
        {
            checkFinish();
        }
	}

	  private void drawTrace(Vector2 dv)
	  {
	        // The drag is capped at maxDragDist and mapped onto maxTraceLenght; e.g. a 150 drag
	        // with 300 and 500 gives 250, so 10 dots sit 25 apart.
	        float trl = Mathf.Min(dv.magnitude, maxDragDist);
	        var kd = maxTraceLenght*trl/maxDragDist;
	        for (int i = 0; i < trace.transform.childCount; i++)
	        {
	            var v = Vector3.right*kd*i/trace.transform.childCount;
	            var obj = trace.transform.GetChild(i).gameObject;
	            obj.transform.localPosition = v;
	        }

	        // The angle to the left axis is unsigned; negating it for upward drags turns the dots'
	        // local x axis opposite the drag, the way the piece will be thrown.
	        float ang = Vector3.Angle(dv, Vector3.left);
	        if (dv.y > 0.0f)
	        {
	            ang = -ang;
	        }

	        trace.transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
	  }

	  protected override void Update_This()
	  {
	        if (currItemIndex >= 0)
	        {
	            if (TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2)
	            {
	                var currTouchPos = TouchObject.getTouchPoint();
	                if (startTouchPos == TouchObject.NULL_VECTOR2)
	                {
	                    startTouchPos = currTouchPos;
							// The trace starts at the piece, 5 units along -z.
							trace.transform.position = itemsMy [currItemIndex].transform.position + Vector3.back*5;
	                    trace.SetActive(true);
	                }

	                // The trace is drawn only once the previous frame's drag exceeds 40 units,
	                // which acts as a dead zone.
	                var d = lastTouchPos - startTouchPos;
	                if (d.magnitude > 40.0f)
	                {
	                    drawTrace(currTouchPos - startTouchPos);
	                }
	                else
	                {
	                    drawTrace(Vector2.zero);
	                }

	                lastTouchPos = currTouchPos;
	            }
	            else
	            if (startTouchPos != TouchObject.NULL_VECTOR2)
	            {
	                var dv = lastTouchPos - startTouchPos;
					// Force grows with the drag up to maxDragDist and then stays at maxForce; e.g.
					// maxForce 10 and a 150 drag of 300 give 5, applied opposite the drag.
					Vector3 v = maxForce * dv / Mathf.Max( maxDragDist, dv.magnitude );

					if (dv.magnitude > 40.0f)
					{
						itemsMy [currItemIndex].Throw (-v);
	                    throwItemIndex = currItemIndex;
	                }

	                // Releasing always deselects; a drag of 40 or less just cancels.
	                currItemIndex = -1;

	                startTouchPos = TouchObject.NULL_VECTOR2;
	                trace.SetActive(false);
	            }
	        }
	    }
}
