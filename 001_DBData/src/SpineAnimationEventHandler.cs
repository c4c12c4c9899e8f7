/*
 * Listens to Spine animation events on a SkeletonGraphic or SkeletonAnimation and reacts according
 * to serialized lists. Matching events play or stop particle systems and sounds, or send an app
 * notification. OnEnable attaches HandleEvent to the skeleton's AnimationState and OnDisable
 * detaches it. When the skeleton is swapped at runtime, PrepareToSwitch must run before the swap
 * and AfterSwitch after it, so the handler leaves the old state and joins the new one exactly
 * once.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

public class SpineAnimationEventHandler : MVCElement
{
    [SerializeField]
    protected List<SpineFXEvent> spineFXEvents;
    [SerializeField]
    private List<SpinEventSendNotification> spineNotificationOnEvent;
    private List<SpineAnimationEvent> spineAnimationEvents;

    protected Spine.AnimationState animationState;

    public static void PrepareToSwitch(GameObject skeletonGO)
    {
        var handler = skeletonGO.GetComponent<SpineAnimationEventHandler>();
        // Skips the detach when OnEnable has not yet stored a state.
        if(handler && handler.animationState != null)
        {
            handler.animationState.Event -= handler.HandleEvent;
        }
    }

    public static void AfterSwitch(GameObject skeletonGO)
    {
        var handler = skeletonGO.GetComponent<SpineAnimationEventHandler>();
        if(handler)
        {
            // Calls OnEnable directly to reinitialize and resubscribe. Without a PrepareToSwitch
            // first, the same state would hold HandleEvent twice and fire each event twice.
            handler.OnEnable();
        }
    }

    public void OnEnable()
    {
        // The UI SkeletonGraphic takes precedence; otherwise a SkeletonAnimation must be present
        // on the same object.
        SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
        if(skeletonGraphic != null)
        {
            // Initialize(false) builds the skeleton if needed without rebuilding an existing one,
            // so AnimationState can be read.
            skeletonGraphic.Initialize (false);
            this.animationState = skeletonGraphic.AnimationState;

        }
        else
        {
            SkeletonAnimation saComponent = GetComponent<SkeletonAnimation>();
            saComponent.Initialize(false);
            this.animationState = saComponent.state;
        }
        this.animationState.Event += HandleEvent;

    }

    void OnDisable()
    {
        this.animationState.Event -= HandleEvent;
    }

    /// <summary>
    /// Runs FX first, then notifications. CheckForFX is virtual, so a subclass can replace only the
    /// FX part.
    /// </summary>
    protected void HandleEvent(TrackEntry entry, Spine.Event e)
    {
        CheckForFX(e);
        CheckForNotifications(e);
    }

    private void CheckForNotifications(Spine.Event e)
    {
        if (spineNotificationOnEvent != null) { 
            for (int i = 0; i < spineNotificationOnEvent.Count; i++)
            {
                // Every entry with a matching event name sends its notification, so duplicate
                // entries send it more than once.
                if (spineNotificationOnEvent[i].eventName == e.Data.Name)
                {
                    app.InGamePlayNotify(spineNotificationOnEvent[i].notificationToSend);
                }
            }
        }
    }

    public virtual void CheckForFX(Spine.Event e)
    {
        if (spineFXEvents != null) { 
            for(int i = 0; i < spineFXEvents.Count; i++)
            {
                if(spineFXEvents[i].eventName == e.Data.Name)
                {
                    // An entry with no fxToTrigger can still play a sound.
                    if (spineFXEvents[i].fxToTrigger != null)
                    {
                        if (!spineFXEvents[i].stopFX)
                        {
                            PlayAllParticles(spineFXEvents[i].fxToTrigger);
                        }
                        else
                        {
                            StopAllParticles(spineFXEvents[i].fxToTrigger);
                        }
                    }

                    if (spineFXEvents[i].soundName != string.Empty)
                    {
                        SoundManager.instance.PlaySoundEffect(spineFXEvents[i].soundName);
                    }
                }
            }
        }
    }

    void PlayAllParticles(GameObject particleSystem)
    {
        int numChildren = 0;

        // Includes the object's own ParticleSystem along with those of its children.
        var parentTransformList = particleSystem.GetComponentsInChildren<ParticleSystem>();

        if (parentTransformList == null) return;

        numChildren = parentTransformList.Length;

        if (numChildren > 0)
        {
            for (int i = 0; i < numChildren; i++)
            {
                parentTransformList[i].Play();
            }
        }
    }

    void StopAllParticles(GameObject particleSystem)
    {
        int numChildren = 0;

        var parentTransformList = particleSystem.GetComponentsInChildren<ParticleSystem>();

        if (parentTransformList == null) return;

        numChildren = parentTransformList.Length;

        if (numChildren > 0)
        {
            for (int i = 0; i < numChildren; i++)
            {
                parentTransformList[i].Stop();
            }
        }
    }

    [System.Serializable]
    protected class SpineFXEvent
    {
        public string eventName;
        public string soundName;
        public PetSounds petSound;
        public GameObject fxToTrigger;
        /// <summary>
        /// When true, the matching particle systems are stopped instead of played.
        /// </summary>
        public bool stopFX;
        public bool isPet;
    }

    [System.Serializable]
    protected class SpineAnimationEvent
    {
        public string eventName;
        public string fxNameToTrigger;
    }

    [System.Serializable]
    protected class SpinEventSendNotification
    {
        public string eventName;
        public string notificationToSend;
    }


}
