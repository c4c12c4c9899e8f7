/*
 * Runs a queue of callbacks one after another on a Unity coroutine, each after its own delay. The
 * AddToQueue overloads and AddNotificationToQueue append members holding an action with up to
 * three stored arguments, or a notification string. PauseSequence appends a marker that halts the
 * run until ResumeSequence is called. After queuing, StartSequence must be given a MonoBehaviour
 * to host the coroutine, which walks the list in order and clears it when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MethodSequencer
{
    private IEnumerator sequenceRoutine;
    /// <summary>
    /// Base member with no arguments. A pause marker or notification member leaves action null, so
    /// CallAction does nothing for it.
    /// </summary>
    protected class SequenceMember
    {
        public System.Action action;
        public float delay;
        public string notification;
        public bool isPause;

        public virtual void CallAction()
        {
            if (action != null)
                action();
        }
    }
    protected class SequenceMember<T> : SequenceMember
    {
        /// <summary>
        /// Hides the base action field, so the base one stays null and the override below invokes
        /// this typed action with the stored argument.
        /// </summary>
        public System.Action<T> action;
        public T obj;

        public override void CallAction()
        {
            if (action != null)
                action(obj);
        }
    }
    protected class SequenceMember<T, K> : SequenceMember
    {
        public System.Action<T, K> action;
        public T obj;
        public K obj2;

        public override void CallAction()
        {
            if (action != null)
                action(obj, obj2);
        }
    }

    protected class SequenceMember<T, K, Y> : SequenceMember
    {
        public System.Action<T, K, Y> action;
        public T obj;
        public K obj2;
        public Y obj3;

        public override void CallAction()
        {
            if (action != null)
                action(obj, obj2, obj3);
        }
    }

    List<SequenceMember> sequenceMemberList = new List<SequenceMember>();

    public bool isPaused;

    public System.Action OnSequenceEnd;

    public MethodSequencer()
    {
        // The iterator is created once here, but its body does not run, and the list count is not
        // read, until the coroutine first advances.
        sequenceRoutine = Co_SequenceStart();
    }

    public void AddToQueue(System.Action action, float delay = 0.0f)
    {
        sequenceMemberList.Add(new SequenceMember() { action = action, delay = delay });
    }

    public void AddToQueue<T>(System.Action<T> action, T obj, float delay = 0.0f)
    {
        sequenceMemberList.Add(new SequenceMember<T>() { action = action, delay = delay, obj = obj });
    }

    public void AddToQueue<T, K>(System.Action<T, K> action, T obj, K obj2, float delay = 0.0f)
    {
        sequenceMemberList.Add(new SequenceMember<T, K>() { action = action, delay = delay, obj = obj, obj2 = obj2});
    }

    public void AddToQueue<T, K, Y>(System.Action<T, K, Y> action, T obj, K obj2, Y obj3, float delay = 0.0f)
    {
        sequenceMemberList.Add(new SequenceMember<T, K, Y>() { action = action, delay = delay, obj = obj, obj2 = obj2, obj3 = obj3 });
    }

    public void AddNotificationToQueue(string notification, float delay = 0.0f)
    {
        sequenceMemberList.Add(new SequenceMember() { notification = notification, delay = delay });
    }

    public void StartSequence(MonoBehaviour mono)
    {
        mono.StartCoroutine(sequenceRoutine);
    }

    public IEnumerator Co_SequenceStart()
    {
        // The count is read once when the run starts, so only members queued before then are
        // visited.
        int length = sequenceMemberList.Count;
        for (int i = 0; i < length; ++i)
        {
            // Each delay counts from the previous member: with delays 1 and 0.5, the second action
            // runs 1.5 seconds after the start.
            yield return new WaitForSeconds(sequenceMemberList[i].delay);
            // Every member overwrites isPaused, so only a pause marker sets it true.
            isPaused = sequenceMemberList[i].isPause;
            if(isPaused)
            {
                // Waits frame by frame until ResumeSequence clears the flag.
                while(isPaused)
                {
                    yield return null;
                }
            }
            sequenceMemberList[i].CallAction();
            if (sequenceMemberList[i].notification != null)
                MVCApplication.instance.InGamePlayNotify(sequenceMemberList[i].notification);
        }
        sequenceMemberList.Clear();
    }

    public void PauseSequence()
    {
        SequenceMember member = new SequenceMember();
        member.isPause = true;
        sequenceMemberList.Add(member);
    }

    public void ResumeSequence()
    {
        isPaused = false;
    }
}
