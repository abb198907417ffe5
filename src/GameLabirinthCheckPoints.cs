/*
 * Turns the maze into a checkpoint hunt: the walker must reach randomly chosen points in turn,
 * each announced in a text cloud with narration. StartGame picks the first target, and OutTask
 * hides the cloud, then shows the new task a second later. onGoComplete checks each arrival
 * against the target, and OnSuccess advances the counter and ends the game after the final point.
 * Reaching the base finish node never wins, since IsComplete is overridden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameLabirinthCheckPoints : GameLabirinth
{
	public float pointRadius = 20f;
	public ProgressBar progress;
	public List<ObjectInfo> points;
	public Animator textCloud;
	public Animator dictor;
	public List<AudioClip> audioSuccess;

	/// <summary>
	/// Stays -1 until StartGame picks the first target.
	/// </summary>
	private int nPoint = -1;
	private Text txtTask;
	private Randomizer rndPoints;
	private int count;

	protected override void StartGame()
	{
		base.StartGame();
		this.rndPoints = new Randomizer(this.points.Count);
		this.nPoint = this.rndPoints.GetRandom();
		this.OutTask(this.nPoint);
		this.progress.Init(this.points.Count, 0f);
	}

	private void OutTask(int n)
	{
		this.HideCloud();
	}

	private void HideCloud()
	{
		this.textCloud.SetTrigger("hide");
		base.StartCoroutine(this.IEShowCloud(1f));
	}

	private IEnumerator IEShowCloud(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (this.txtTask == null)
		{
			this.txtTask = this.textCloud.GetComponentInChildren<Text>();
		}
		this.txtTask.text = this.points[this.nPoint].getText();
		this.textCloud.SetTrigger("show");
		this.dictor.SetTrigger("talking");
		ObjBase.PlayAudio(this.dictor.gameObject, this.points[this.nPoint].getAudio());
	}

	/// <summary>
	/// Measures from the walker's current position, not from pos, and returns the first point
	/// within pointRadius, or -1.
	/// </summary>
	private int GetPointIndex(Vector3 pos)
	{
		for (int i = 0; i < this.points.Count; i++)
		{
			if (((Vector2)this.walker.transform.position - (Vector2)this.points[i].transform.position).magnitude <= this.pointRadius)
			{
				return i;
			}
		}
		return -1;
	}

	protected override void onGoComplete()
	{
		// After the final point, further arrivals are ignored while the win coroutine waits.
		if (this.finished)
		{
			return;
		}
		base.onGoComplete();
		int pointIndex = this.GetPointIndex(this.walker.transform.position);
		if (pointIndex == this.nPoint)
		{
			this.OnSuccess();
		}
	}

	private void OnSuccess()
	{
		if (this.nPoint >= 0)
		{
			this.points[this.nPoint].gameObject.SetActive(false);
		}
		AudioClip audioClip = this.audioSuccess[UnityEngine.Random.Range(0, this.audioSuccess.Count)];
		ObjBase.PlayAudio(this.dictor.gameObject, audioClip);
		this.dictor.SetTrigger("success");
		this.nPoint = this.rndPoints.GetRandom();
		this.count++;
		this.progress.SetCount(this.count);
		if (this.count >= this.points.Count && !this.finished)
		{
			this.finished = true;
			// The win is delayed by the success clip's length plus one second so the narration can
			// finish.
			base.StartCoroutine(this.IEWin(audioClip.length + 1f));
		}
		else
		{
			this.OutTask(this.nPoint);
		}
	}

	private IEnumerator IEWin(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.GameWin();
	}

	protected override bool IsComplete()
	{
		// Only collecting every checkpoint wins.
		return false;
	}
}
