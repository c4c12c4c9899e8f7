/*
 * Mirrors a Toggle's value onto an Animator through the Pressed and Normal triggers while enabled.
 * It remembers the last state so that Enable(true) can restore it after a Disabled trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetToggleGraphicState : MonoBehaviour
{
    private Animator m_animator;
    
    private Animator animator
    {
        get
        {
            if (m_animator == null) m_animator = GetComponent<Animator>();
            return m_animator;
        }
    }

    private Toggle m_toggle;

    private Toggle toggle
    {
        get
        {
            if (m_toggle == null)
                m_toggle = GetComponent<Toggle>();
            return m_toggle;
        }
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled object ignores toggle
        // changes.
        toggle.onValueChanged.AddListener(SetAnimation);
    }

    private void OnDisable()
    {
        toggle.onValueChanged.RemoveListener(SetAnimation);
    }
    
    /// <summary>
    /// Defaults to false, so calling Enable(true) before any change plays Normal.
    /// </summary>
    private bool curState;

    public void SetAnimation(bool state)
    {
        animator.SetTrigger(state ? "Pressed" : "Normal");
        curState = state;
    }

    public void Enable(bool enable)
    {
        if (enable) SetAnimation(curState);
        else animator.SetTrigger("Disabled");
    }
}
