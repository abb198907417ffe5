/*
 * Plays the clip of a legacy Animation component forwards or backwards, counts finished passes,
 * and then loops, reverses or stops. startPlay rewinds the clip to the start or end that matches
 * dir and sets its speed to baseSpeed*speedRate*dir. Update_This polls isPlaying. Once the clip
 * has stopped and delayAnimation has passed since the last start, it either replays or calls
 * stopPlay. dir is the shared state (1 forward, -1 backward, 0 stopped), and setSpeed rewrites it
 * from the sign of each speed it applies.
 */
using UnityEngine;

/**
 * два вида анимации: покадровая и скелетная
 * скелетку необходимо вручную создавать в Unity анимашки и суктом ставить признаки loop/back (не настраиваемые)
 * ватем надо дать имена первой анимации в скелетке и здесь
 * заменить на скрипте анимацию оттуда и указать правильное имя в полях
 */
public class ObjectAnimator : TouchObject {
	public string	onFinishMessage;
	public string	onLoopMessage;
	public string	messageToStart;
	public string	messageToStop;
	public string	messageToForward;
	public string	messageToBack;
	public bool		playOnAwake;
	public float	delayAnimation;
	public bool		isLoop;
	public bool		frontAndBack;
	/// <summary>
	/// When isLoop is off, play stops after this many counted passes; with frontAndBack, forward
	/// passes are not counted.
	/// </summary>
	public int		playNumber = 1;

	public float	speedRate = 1.0f;		// cкорость анимации

	public System.Action				onFinishAction;
	public System.Action				onLoopAction;
	public System.Action<int>			onFinishActionId;
	public System.Action<int>			onLoopActionId;
	
	private bool					activated;
	private int						playCount;
	/// <summary>
	/// Read once in Awake, before any start has written speedRate or a sign into the clip state;
	/// every start multiplies from this value.
	/// </summary>
	private float					baseSpeed = 1.0f;
	/// <summary>
	/// Update_This acts on a finished clip only once delayAnimation seconds have passed since this
	/// time. With a 0.3 s clip and a delay of 0.5, the next pass starts 0.5 s after this start, so
	/// the last frame is held for 0.2 s.
	/// </summary>
	private float					lastStartTime = -1;
	private int						dir;
	private Animation				anime;

	private void Awake() {
		anime = GetComponent<Animation>();
		if (anime!=null && anime.clip!=null) {
			baseSpeed = getSpeed();
		}
	}

	private void Start() {
		if (playOnAwake) {
			dir = 1;
			startPlay();
		}
	}

	public void StartPlay() {
		playAudio(audioAction);
		startPlay();
	}

	public void startPlay() {
		activated = true;
		if (anime!=null) {
			// Needs a default clip on the Animation, since its state is looked up by the clip's
			// name.
			AnimationState state = anime[anime.clip.name];
			if (dir<0) {
				// Negative speed moves time towards zero, so backward play must begin at the
				// clip's end.
				state.time = state.length;
			} else {
				state.time = 0;
			}
			// Runs after the time was chosen, which already treated 0 as forward; dir is set so
			// the speed below is not zero.
			if (dir==0) {
				dir = 1;
			}
			// setSpeed re-derives dir from the sign. For example, baseSpeed 1, speedRate 2 and dir
			// -1 give -2 and dir stays -1. A speedRate of 0 sets dir to 0, so the next Update_This
			// ends play.
			setSpeed(baseSpeed*speedRate*dir);
			GetComponent<Animation>().Play();
			lastStartTime = Time.time;
		}
	}

	/// <summary>
	/// Resets dir and the pass count, then reports the end through onFinishAction, then
	/// onFinishActionId with this GameObject's instance id, then onFinishMessage.
	/// </summary>
	public void stopPlay() {
		dir = 0;
		playCount = 0;
		anime.Stop();
		activated = false;
		if (onFinishAction!=null) {
			onFinishAction();
		}
		if (onFinishActionId!=null) {
			onFinishActionId(gameObject.GetInstanceID());
		}
		SendMessage(onFinishMessage);
	}

	public float getLength() {
		AnimationState state = anime[anime.clip.name];
		return state.length;
	}

	public float getSpeed() {
		AnimationState state = anime[anime.clip.name];
		if (state!=null) {
			return state.speed;
		} else {
			return 0;
		}
	}

	public void setSpeed(float speed) {
		AnimationState state = anime[anime.clip.name];
		if (state!=null) {
			state.speed = speed;
		}
		if (speed>0) {
			dir = 1;
		} else if(speed<0){
			dir = -1;
		} else {
			dir = 0;
		}
	}
	
	// для покадровой от 0 до 1
	public void setPhase(float phase) {
		AnimationState state = anime[anime.clip.name];
		float time = state.time*phase;
	}
	
	// абсолютное время
	public void setTime(float time) {
		AnimationState state = anime[anime.clip.name];
		state.time = time;
	}

	/// <summary>
	/// The first tap plays forward. Each later tap flips dir and restarts from the matching end, so
	/// a tap during forward play restarts the clip backward from its length.
	/// </summary>
	protected override void onTapAction() {
		if (dir==0) {
			dir = 1;
		} else {
			dir *= -1;
		}
		startPlay();
	}

	protected override void Update_This () {
		if (activated) {
			if (!GetComponent<Animation>().isPlaying) {
				// A stopped clip with dir 0 means a stop was requested; the dir check below then
				// skips the replay logic.
				if (dir==0) {
					stopPlay();
				}
				if (dir!=0) {
					if (Time.time-lastStartTime>=delayAnimation) {
						// анимация проигралась полностью
						if (isLoop) {
							// повторяется бесконечно
							if (frontAndBack) {
								// летает туда-обратно
								if (dir<0) {
									// закончен цикл полета туда-обратно
									SendMessage(onLoopMessage);
									if (onLoopAction!=null) {
										onLoopAction();
									}
									if (onLoopActionId!=null) {
										onLoopActionId(gameObject.GetInstanceID());
									}
								}
								// Forward passes only turn around. Backward passes report the loop
								// and then turn forward again.
								dir *= -1;
							} else {
								// закончен цикл - начинаем заново
								SendMessage(onLoopMessage);
								if (onLoopAction!=null) {
									onLoopAction();
								}
								if (onLoopActionId!=null) {
									onLoopActionId(gameObject.GetInstanceID());
								}
								startPlay();
							}
						} else {
							// A pass counts when it ended backward, or ended forward without
							// frontAndBack. A playNumber of 1 or less stops after the first
							// counted pass.
							if (dir>0 && !frontAndBack || dir<0) {
								// счетчик сыгранных циклов
								playCount++;
								if (playCount>=playNumber) {
									// сыграно заданное количество. останавливаемся и выходим
									dir = 0;
								}
							}
							if (dir>0 && frontAndBack) {
								// надо переключить направление
								dir = -1;
							}
						}
						if (dir!=0) {
							// проиграно меньше нужного, продолжаем
							startPlay();
						} else {
							// проиграно сколько надо, останавливаемся
							stopPlay();
						}
					}
				}
			}
		}
	}

	protected override void CatchMessage(string message) {
		if (message == messageToStart) {
			activateOnTap();
		} 

		if (message == messageToForward) {
			dir = -1;
			activateOnTap();
		} 

		if (message == messageToBack) {
			dir = 1;
			activateOnTap();
		} 

		// A clip with Loop wrap mode never stops playing, so Update_This would not see the end; it
		// is stopped here instead. Other clips stop in Update_This after their current pass.
		if (message == messageToStop) {
			dir = 0;
			if (anime.clip.wrapMode==WrapMode.Loop) {
				stopPlay();
			}
		} 
	}
}
