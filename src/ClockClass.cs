using System;
using UnityEngine;

// The stage timer: counts the seconds down once a second (Invoke follows Time.timeScale),
// raises the alert under alertTime and the completion once at zero.
public class ClockClass : MonoBehaviour
{
    public ProgressViewer clockProgress;
    public GameObject frozenEffect;
    public int alertTime = 10;

    public bool isAlert;
    public bool isPlaying;
    public bool isFrozen;
    public bool isInfinite;

    public Action EventOnTimerComplete;
    public Action EventOnTimerAlertStart;
    public Action EventOnTimerAlertStop;

    public int _initialTime;
    public float _timeCount;

    public float timeCount
    {
        get { return _timeCount; }
    }

    public int initialTime
    {
        get { return _initialTime; }
        set
        {
            _initialTime = value;

            if (value == 0)
            {
                return;
            }

            _timeCount = value;
            clockProgress.SetMaxValue(value);
            SetProgress();
            CheckAlert();

            if (!IsInvoking("OnUpdateTimer"))
            {
                InvokeRepeating("OnUpdateTimer", 1f, 1f);
            }
            isPlaying = true;
        }
    }

    void OnUpdateTimer()
    {
        if (!isPlaying || isFrozen || isInfinite || _timeCount <= 0)
        {
            return;
        }

        _timeCount -= 1;
        if (_timeCount < 0)
        {
            _timeCount = 0;
        }
        SetProgress();
        CheckAlert();

        if (_timeCount <= 0 && EventOnTimerComplete != null)
        {
            EventOnTimerComplete();
        }
    }

    void SetProgress()
    {
        clockProgress.SetValue((int)_timeCount);
    }

    void CheckAlert()
    {
        bool alert = _timeCount <= alertTime;

        if (alert && !isAlert)
        {
            isAlert = true;
            if (EventOnTimerAlertStart != null)
            {
                EventOnTimerAlertStart();
            }
        }
        else if (!alert && isAlert)
        {
            isAlert = false;
            if (EventOnTimerAlertStop != null)
            {
                EventOnTimerAlertStop();
            }
        }
    }

    public void AddSeconds(int seconds)
    {
        _timeCount += seconds;
        SetProgress();
        CheckAlert();
    }

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    public void Frozzen()
    {
        isFrozen = true;
        frozenEffect.SetActive(true);
    }

    public void UnFrozzen()
    {
        isFrozen = false;
        CancelFrozzenEffect();
    }

    public void CancelFrozzenEffect()
    {
        frozenEffect.SetActive(false);
    }

    public void SetInfinite(bool status)
    {
        isInfinite = status;
        clockProgress.gameObject.SetActive(!status);
    }

    public void Empty()
    {
        CancelInvoke("OnUpdateTimer");
        isPlaying = false;
        _timeCount = 0;
        clockProgress.ResetDisplay(10);
    }

    public void Reset()
    {
        CancelInvoke("OnUpdateTimer");
        isPlaying = false;
        isFrozen = false;
        isAlert = false;
        _timeCount = 0;
        CancelFrozzenEffect();
        clockProgress.Clear();
    }
}
