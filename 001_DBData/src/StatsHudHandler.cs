/*
 * Shows one stat's localized name and its value. The name is looked up again whenever the language
 * changes.
 */
using UnityEngine;
using TMPro;

public class StatsHudHandler : MonoBehaviour {
    private DBData.Stats m_stats;

    public TextMeshProUGUI m_statsName;
    public TextMeshProUGUI m_statsValue;

    public DBData.Stats Stats { get { return m_stats; } }

    /// <summary>
    /// The value resets to "0" until UpdateStats runs. Every call adds a further language-switch
    /// handler; OnDestroy removes one.
    /// </summary>
    public void SetupStats(DBData.Stats stats)
    {
        m_stats = stats;
        m_statsValue.text = "0";
        // The key is "stats_" followed by the stat's name, so each stat needs its own localization
        // entry.
        m_statsName.text = Localization.Instance.GetText("stats_" + m_stats.ToString());
        Localization.Instance.OnLanguageSwitchEvent += SetStatsName;
    }

    private void SetStatsName()
    {
        m_statsName.text = Localization.Instance.GetText("stats_" + m_stats.ToString());
    }

    private void OnDestroy()
    {
        Localization.Instance.OnLanguageSwitchEvent -= SetStatsName;
    }

    public void UpdateStats(double value)
    {
        // The value is rounded down before formatting, so 12.9 shows as 12.
        m_statsValue.text = NumberFormatter.ToFormattedString(System.Math.Floor(value),false);
    }
}
