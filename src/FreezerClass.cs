/*
 * Runs a freeze power-up in two timed phases, a freeze countdown and a recharge countdown, using
 * Unity Invoke calls, and shows the recharge on a progress viewer. StartFreeze, or a freeze that
 * runs out, calls WaitToRecharge, which ticks Waiting once a second until the charge is full, then
 * sets status and lights the glow. Activate spends a ready charge and starts OnUpdateTimer, which
 * counts _timeCount down and then recharges again. Every timer callback checks the state flag, and
 * Disabled clears it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FreezerClass : MonoBehaviour
{
	public const string ON_FREEZER_EMPTY = "on_freezer_empty";
	public const string ON_COMPLETE_FREEZER = "on_complete_freezer";
	public const string ON_FREEZER_READY = "on_freezer_ready";

	public ProgressViewer freezeProgress;

	public Action EventOnClicked;
	public Action EventOnComplete;
	public Action EventOnEmpty;
	public Action EventOnReady;
	public float timeCount
	{
		get { return _timeCount; }
	}

	public void OnClickFreezer()
	{
		if (EventOnClicked != null)
			EventOnClicked(); 
	}
	
	/// <summary>
	/// When check is true, the hand shows only if a charge is ready; false always hides it.
	/// </summary>
	public void ShowHand (bool check = true)
	{
		if (check)
		{
			if (status) handUI.gameObject.SetActive(check);
		}
		else
		{
			handUI.gameObject.SetActive(check);
		}
	}

	public float rechargeInSeconds;
	int counterRecharge;

	public GameObject freezeGlow;
	public float _timeCount;
	public float timeFreezing;

	public bool status;
	public bool isPlaying;
	public bool state;

	public Image handUI;

	public GameObject bubbleLabel;
	public void Reset()
	{
		freezeGlow.SetActive(false);
		freezeProgress.Clear();
		ShowHand(false);
	}
	void Awake()
	{
		Debug.Log("Freeze.Awake() !!!!!!!!!!!!!!!");

		isPlaying = true;
		status = false;
		state = false;
		

		SetNewTimeToRecharge();
		SetActive(false);

	}

	void SetNewTimeToRecharge()
	{
		int time = GameData.FREEZE_RECHARGE;

		Debug.Log("..... SetNewTimeToRecharge ..... " + time);
		rechargeInSeconds = time;
		counterRecharge = 0;
		freezeProgress.SetMaxValue((int)rechargeInSeconds);
	}
	public void SetActive(bool status)
	{
		gameObject.SetActive(status);
		freezeProgress.gameObject.SetActive(status);
	}
	void Start()
    {
        Debug.Log("Freeze.Start() >>>>>>>");
        SetNewTimeToRecharge();
        UpdateStatus();
    }
	
	void WaitToRecharge()
	{
		// Does nothing unless state is set, so StartFreeze sets state before calling this.
		if (!state) return;

		_timeCount = timeFreezing;

		counterRecharge = 0;
		status = false;

		// Shows the full countdown; with rechargeInSeconds 10 the display starts at 10.
		freezeProgress.SetValue((int)rechargeInSeconds - counterRecharge);
		freezeProgress.ShowReady(false);

		CancelInvoke("Waiting");
		Invoke("Waiting", 1.0f);

	}
	void Waiting()
	{
		if (!state) return;
		// While paused, this returns without rescheduling, so the recharge chain ends and does not
		// resume on Play.
		if (!isPlaying) return;
		
		counterRecharge++;
		freezeProgress.SetValue((int)rechargeInSeconds - counterRecharge);

		// With rechargeInSeconds 10, the tenth call sets the ready state, about ten seconds after
		// WaitToRecharge.
		if (counterRecharge >= rechargeInSeconds)
		{	
			CancelInvoke("Waiting");
			counterRecharge = 0;
			freezeProgress.ShowReady(true);

			status = true;
			UpdateStatus();
		}
		else
		{
			CancelInvoke("Waiting");
			Invoke("Waiting", 1.0f);
		}
	}
	void OnCompleteScale()
	{
		status = true;

		UpdateStatus();
		
	}

	public void Activate()
	{
		if (!isPlaying) return;
	
		if (status)
		{
			status = false;
			
			state = true;
			MayaSounds.playFX(MayaSounds.FREEZER_ACTIVATE);

			// The first tick comes after one second, and it repeats until OnCompleteTime cancels
			// it. _timeCount already holds timeFreezing from WaitToRecharge.
			InvokeRepeating("OnUpdateTimer",1,1);

			freezeProgress.ShowReady(false);
			freezeProgress.SetValue((int)rechargeInSeconds);
			ShowHand(false);
			
			UpdateStatus();
		}	
		else
		{
			// With no charge, the empty event and error sound fire only while state is true.
			if (!state) return;

			if (EventOnEmpty != null) EventOnEmpty();
			MayaSounds.playFX(MayaSounds.ERROR);
		}
	}

	void UpdateStatus()
	{
		if (status)
		{
			MayaSounds.playFX(MayaSounds.FREEZER_COMPLETE);
			freezeGlow.SetActive(true);
			if (EventOnReady != null) EventOnReady();
		}
		else
		{
			freezeGlow.SetActive(false);
		}
	}

	
	void OnUpdateTimer()
	{
		if (!state) return;

		if (isPlaying)
		{
			_timeCount-=1;
			
			// With timeFreezing 5, the fifth tick ends the freeze.
			if (_timeCount <= 0)
			{
				OnCompleteTime();
			}
		}
	}

	void OnCompleteTime()
	{
		if (!state) return;
		
		if (EventOnComplete != null) EventOnComplete();
		CancelInvoke("OnUpdateTimer");
		WaitToRecharge();
	}

	public void StartFreeze()
	{
		if (!gameObject.activeSelf) return;
		
		Play();

		freezeGlow.SetActive(false);
		_timeCount = timeFreezing;
		state = true;
		
		WaitToRecharge();
	}
	public void Disabled()
	{
		CancelInvoke("OnUpdateTimer");
		CancelInvoke("Waiting");

		state = false;
	}

	public void ForzeActivate()
	{
		state = true;
		OnCompleteScale();
	}
	public void Play()
	{
		isPlaying = true;
	}
	public void Pause()
	{
		isPlaying = false;
	}

	public void Empty()
	{		
		freezeGlow.SetActive(false);
		freezeProgress.ResetDisplay(10);
	}
}
