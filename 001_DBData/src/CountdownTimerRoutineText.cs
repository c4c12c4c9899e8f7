/*
 * Shows the time left until a UTC end time in a TextMeshPro label. The remaining span is cut down
 * on each TimerRoutine tick, and onFinished runs once it reaches zero.
 */
using System;
using UnityEngine;
using TMPro;

public class CountdownTimerRoutineText : TimerRoutine
{
    [SerializeField]
    TextMeshProUGUI m_text;
    public TextMeshProUGUI text { get { if (!m_text) m_text = GetComponent<TextMeshProUGUI>(); return m_text; } }
    TimeSpan m_countDownTimer;
    public string LocalizationKey { get; set; }

    public void StartTimer(DateTime endTime, float refreshRate, bool longFormat, Action onFinished)
    {
        // endTime must be in UTC. An end time already past gives a negative span, which finishes
        // on the first tick.
        m_countDownTimer = endTime - DateTime.UtcNow;
        FormatText(longFormat);
        StartTimer(refreshRate, (elaspsedTime) => {
            // The tick's elapsed seconds are turned into whole milliseconds. For example, 0.5
            // becomes 500 ms.
            m_countDownTimer = m_countDownTimer.Subtract(new TimeSpan(0, 0, 0, 0, (int)(elaspsedTime * 1000)));
            FormatText(longFormat);
            // The label is refreshed before the zero check, so the final value is shown before
            // onFinished runs.
            if (m_countDownTimer.TotalSeconds <= 0)
            {
                StopTimer();
                onFinished();
            }
        });
    }

    public void FormatText(bool longFormat)
    {
        Localization loc = Localization.Instance;
        if (longFormat)
        {
            if (m_countDownTimer.Days > 0)
            {
                text.text = m_countDownTimer.Days + loc.GetText("news_days") + " " + m_countDownTimer.Hours + loc.GetText("news_hours") + " " + m_countDownTimer.Minutes + loc.GetText("news_minutes");
            }
            else
            {
                text.text = m_countDownTimer.Hours + loc.GetText("news_hours") + " " + m_countDownTimer.Minutes + loc.GetText("news_minutes");
            }
        }
        else
        {
            // Only Hours is shown, so whole days are dropped. For example, 1 day 2 h 3 min 4 s
            // displays as 2:03:04.
            text.text = string.Format("{0:D1}:{1:D2}:{2:D2}", m_countDownTimer.Hours, m_countDownTimer.Minutes, m_countDownTimer.Seconds);
        }

        if (!string.IsNullOrEmpty(LocalizationKey))
        {
            // The localized text for LocalizationKey is used as a format string, with the
            // formatted time going into {0}.
            text.text = string.Format(loc.GetText(LocalizationKey), text.text);
        }
    }
}
