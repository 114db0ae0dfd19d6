using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a mission's time left on the TMP_Text of its object (e.g. "01:23.4"). Each alarm time that
/// the countdown passes shows a visual alarm: the text turns red and gets a "!" mark for a moment.
/// </summary>
public class MissionTimerController : MonoBehaviour
{
    #region Variables: Private
    /// <summary>
    /// How long, in milliseconds, a passed alarm stays shown.
    /// </summary>
    private const int AlarmDisplayTime = 500;

    private TMP_Text _TimerText;
    private readonly List<int> _AlarmTimes = new List<int>();
    private int _LastAlarmTime;
    private bool _IsAlarmPassed;
    private bool _IsRunning;
    private string _TimeText = string.Empty;
    #endregion

    #region Methods: Public
    /// <summary>
    /// Adds an alarm time, in milliseconds left.
    /// </summary>
    /// <param name="ms">The time left at which the alarm shows.</param>
    public void AddTime(int ms)
    {
        _AlarmTimes.Add(ms);
    }

    /// <summary>
    /// Starts the timer at the given time; alarm times at or above it are dropped, since they can
    /// never be passed.
    /// </summary>
    /// <param name="ms">The mission's full time, in milliseconds.</param>
    public void StartTimer(int ms)
    {
        // Fetched here, as the timer's object may still be inactive (no Awake yet) when a mission
        // starts.
        _TimerText = GetComponent<TMP_Text>();
        _AlarmTimes.RemoveAll(alarmTime => alarmTime >= ms);
        _IsAlarmPassed = false;
        _IsRunning = true;

        UpdateTimer(ms);
    }

    /// <summary>
    /// Shows the time left, with the alarm if one was passed less than AlarmDisplayTime ago.
    /// </summary>
    /// <param name="ms">The time left, in milliseconds.</param>
    public void UpdateTimer(float ms)
    {
        if (!_IsRunning)
        {
            return;
        }

        foreach (int alarmTime in _AlarmTimes.ToArray())
        {
            if (ms <= alarmTime)
            {
                _AlarmTimes.Remove(alarmTime);
                _LastAlarmTime = alarmTime;
                _IsAlarmPassed = true;
            }
        }

        // Tenths of a second, never below zero: 83456 ms shows "01:23.4".
        int tenths = System.Math.Max(0, (int)(ms / 100f));
        _TimeText = string.Format("{0:00}:{1:00}.{2}", tenths / 600, tenths / 10 % 60, tenths % 10);

        if (_IsAlarmPassed && _LastAlarmTime - ms < AlarmDisplayTime)
        {
            _TimerText.text = "<color=red>" + _TimeText + " !</color>";
        }
        else
        {
            _TimerText.text = _TimeText;
        }
    }

    /// <summary>
    /// Stops the timer and clears its alarm times and any alarm shown.
    /// </summary>
    public void StopTimer()
    {
        _IsRunning = false;
        _IsAlarmPassed = false;
        _AlarmTimes.Clear();
        _TimerText.text = _TimeText;
    }
    #endregion
}
