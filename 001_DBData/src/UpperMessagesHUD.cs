/*
 * Shows upper-screen messages one at a time through an animator. Show pushes onto a stack, so the
 * most recently added waiting message is shown next. Each message stays for its ShowTimer. After
 * the Hide trigger and one more second, its view is destroyed and the next message starts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses supply the type that selects the prefab and build the view from it. DestroyView
/// removes m_gameObject when it is set.
/// </summary>
public abstract class UpperMessage
{
    public enum TypeEnum { ChangeRank, Social }
    public abstract TypeEnum Type { get; }
    public float ShowTimer;
    protected GameObject m_gameObject;
    public abstract GameObject CreateView(GameObject prefab);
    public void DestroyView()
    {
        if (m_gameObject != null)
        {
            Object.Destroy(m_gameObject);
        }
    }
    
}

public class UpperMessagesHUD : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private Transform m_parent;
    [SerializeField]
    private List<UpperMessagePrefabs> m_prefabs;
    /// <summary>
    /// Stays true from the first Show until the last Hide finishes, so new messages wait instead of
    /// starting at once.
    /// </summary>
    private bool m_messageShowing = false;

    private Stack<UpperMessage> m_messagesQueue = new Stack<UpperMessage>();

    public void Show(UpperMessage message)
    {
        m_messagesQueue.Push(message);
        if (!m_messageShowing)
        {
            Show();
        }
    }

    private void Show()
    {
        if (m_messagesQueue.Count > 0)
        {
            m_messageShowing = true;
            var curMessage = m_messagesQueue.Pop();
            var pref = m_prefabs.Find((p)=>p.m_type.Equals(curMessage.Type)).m_prefab;
            var instance = curMessage.CreateView(pref);
            // Passing false keeps the prefab's local layout under the parent.
            instance.transform.SetParent(m_parent, false);
            m_animator.SetTrigger("Show");
            this.ExecuteDelayed((m) => Hide(m), curMessage, curMessage.ShowTimer);
        }
    }

    private void Hide(UpperMessage upperMessage)
    {
        m_animator.SetTrigger("Hide");
        this.ExecuteDelayed(() =>
        {
            upperMessage.DestroyView();

            if (m_messagesQueue.Count > 0)
            {
                Show();
            }
            else
            {
                m_messageShowing = false;
            }
        }, 1f);
    }
}
