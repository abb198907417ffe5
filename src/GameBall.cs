/*
 * Runs a keep-up ball game: each collision of an ObjectRigidBody ball adds a point, the game is
 * won at countMax points, and it is lost after failCountMax losses. Init finds the progress bars
 * and the ball, puts its rigidbody to sleep and hooks the collide and out-of-screen callbacks;
 * StartGame wakes the ball and converts the screen width to world units. Collisions only raise
 * count, and Update_This reacts to each change by updating progress, playing the hit sound or
 * declaring the win. The pause hooks store and restore the ball's velocity.
 */
using UnityEngine;
using System.Collections;

public class GameBall : Game {
	public string ballName = "ball";

	// count max to win pass
	public int countMax = 50;
	private int count;
	/// <summary>
	/// The last count already shown, so Update_This reacts only when count changes; several hits in
	/// one frame are handled together.
	/// </summary>
	private int countLast;

	public int failCountMax = 3;
	private int failCount;

	public AudioClip onCollideAudio;
	public AudioClip onLostAudio;

	private ObjectRigidBody ball;
	private ProgressBar progressBar;
	private ProgressBar progressFail;

	private Vector3 ballPauseSpeed;

	/// <summary>
	/// Respawn point captured in Init and reused by restartBall.
	/// </summary>
	private Vector3 ballStartPos = Vector3.zero;
	/// <summary>
	/// Placeholder until StartGame replaces it with TouchObject.screenToWorldX(Screen.width).
	/// </summary>
	private float screenWidth = 1024f;

	protected override int currStars() {
		if (failCount == 0) {
			return 3;
		} else if (failCount == 1) {
			return 2;
		} else if (failCount < failCountMax) {
			return 1;
		} else {
			return 0;
		}
	}

	protected override void Init() {
		progressBar = findWithNameDeep ( "PROGRESS" ).GetComponent<ProgressBar>();
		progressBar.Init (countMax, 0);

		progressFail = findWithNameDeep ( "PROGRESS-FAIL" ).GetComponent<ProgressBar>();
		progressFail.Init (failCountMax, failCountMax);
		interFace.SetProgressCircle (failCountMax, failCountMax);

		interFace.InitStars (failCountMax, 2f, 1f);

		GameObject o = findWithNameDeep ( ballName );
		ball = o.GetComponent<ObjectRigidBody> ();
		if (ball == null) {
			ball = o.AddComponent<ObjectRigidBody> ();
		}
		ball.getRigidBody ().Sleep ();
		ball.onCollide = onBallCollide;
		ball.onOutScreen = onBallOut;
		ballStartPos = ball.transform.position;
	}

	protected override void StartGame () {
		base.StartGame ();
		ball.getRigidBody ().WakeUp ();
		screenWidth = TouchObject.screenToWorldX (Screen.width);
	}

	/// <summary>
	/// Only counts the hit; UI, sound and the win check happen in Update_This.
	/// </summary>
	private void onBallCollide(int id) {
		this.count ++;
	}
	private void onBallOut(int id) {

		if (!finished) {
			Vector3 pos = ball.transform.position;
			// A loss counts only past the side bounds or below the converted bottom edge; leaving
			// through the top is ignored.
			if (pos.x < -screenWidth || pos.x > screenWidth || pos.y < TouchObject.screenToWorldY (-Screen.height / 2f) ) {
				failCount++;
				progressFail.SetCount (failCountMax - failCount);
				interFace.SetProgressCircle (failCountMax - failCount);
				if (failCount >= failCountMax) {
					GameFail ();
					// stopBall parks the ball 500 units up with zero velocity and a sleeping
					// rigidbody, so it no longer interacts.
					stopBall ();
					finished = true;
				} else {
					restartBall ();
					playAudio (onLostAudio);
				}
			}
		}
	}

	private void stopBall() {
		ball.getRigidBody ().velocity = Vector3.zero;
		ball.transform.position = 500 * Vector3.up;
		ball.getRigidBody ().angularVelocity = Vector3.zero;
		ball.getRigidBody ().Sleep ();
	}
	private void restartBall() {
		ball.getRigidBody ().velocity = Vector3.zero;
		ball.transform.position = ballStartPos;
		ball.getRigidBody ().angularVelocity = Vector3.zero;
		ball.getRigidBody ().Sleep ();
		// The ball sits asleep at its start point for 1 s before it wakes again.
		StartCoroutine (goBall (1f));
	}

	private IEnumerator goBall(float delay) {
		yield return new WaitForSeconds (delay);
		ball.getRigidBody ().WakeUp ();
	}

	protected override void Update_This() {
		if (!finished) {
			if (count != countLast) {
				countLast = count;
				progressBar.SetCount (count);

				// Reaching countMax wins with stars based on losses; any other new hit plays the
				// collide sound instead.
				if (count >= countMax) {
					GameWin (currStars(), "missed", failCount);
					stopBall ();
					finished = true;

				} else {
					playAudio (onCollideAudio);
				}

			}

		}
	}

	protected override void onPauseStart() {
		ballPauseSpeed = ball.getRigidBody ().velocity;
		ball.getRigidBody ().Sleep ();
	}

	protected override void onPauseEnd() {
		ball.getRigidBody ().WakeUp ();
		ball.getRigidBody ().velocity = ballPauseSpeed;
	}

}
