/*
 * Pet variant of the Spine event handler that plays pet sounds chosen by a stored PetType in place
 * of the base particles and sounds. Notifications still come from the base HandleEvent.
 */
using UnityEngine;
using Spine;

public class PetSpineEventHandler : SpineAnimationEventHandler
{
    private PetType petType;

    /// <summary>
    /// Hides the base PrepareToSwitch so it also records the new pet type before detaching
    /// HandleEvent.
    /// </summary>
    new public static void PrepareToSwitch(GameObject skeletonGO, PetType _petType)
    {
        var handler = skeletonGO.GetComponent<PetSpineEventHandler>();
        if(handler)
        {
            handler.petType = _petType;
            handler.animationState.Event -= handler.HandleEvent;
        }
    }

    new public static void AfterSwitch(GameObject skeletonGO)
    {
        var handler = skeletonGO.GetComponent<PetSpineEventHandler>();
        if(handler)
        {
            handler.OnEnable();
        }
    }

    public override void CheckForFX(Spine.Event e)
    {
        if(spineFXEvents != null)
        {
            for(int i = 0; i < spineFXEvents.Count; i++)
            {
                // Only entries marked isPet play, through PlayPetSound with this pet's type.
                if(spineFXEvents[i].eventName == e.Data.Name && spineFXEvents[i].isPet)
                {
                    ExtensionMethods.PlayPetSound(petType, spineFXEvents[i].petSound);
                }
            }
        }
    }
}
