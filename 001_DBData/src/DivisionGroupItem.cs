/*
 * Exposes a division label's gradient and outline colours, and lazily finds and caches the
 * CountdownTimerRoutineText on the same object.
 */
using UnityEngine;
using TMPro;

public class DivisionGroupItem : MonoBehaviour
{

    [SerializeField] TextMeshProUGUI m_divisionName;
    private CountdownTimerRoutineText m_countDownTimerRoutine;

    public VertexGradient NameGradient
    {
        get { return m_divisionName.colorGradient; }
    }

    public Color32 NameOutline
    {
        get { return m_divisionName.outlineColor;}
    }

    public CountdownTimerRoutineText Timer
    {
        get
        {
            // The lookup runs once and later reads return the cached component.
            if(m_countDownTimerRoutine == null)
            {
                m_countDownTimerRoutine = GetComponent<CountdownTimerRoutineText>();
            }
			return m_countDownTimerRoutine;
		}
	}

}
