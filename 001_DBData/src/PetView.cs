/*
 * Plays the pet's Spine animations, shows or hides the pet together with its reaction button, and
 * moves the pet for the steal sequence. One-shot animations fall back to a looping Idle. During a
 * steal the bone follower is switched off so the pet can be placed freely, and ResetPetFromSteal
 * turns it back on.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PetView : MVCElement {
    public Slider m_progressBar;
    public SkeletonAnimation petSpine;
    public Button petReactionButton;

    public void UpdateProgression(float percentage)
    {
        m_progressBar.value = percentage;
    }

    public void SetPetLoopAnimation(string animationName, int delay = 0)
    {
        petSpine.Initialize(false);
        petSpine.AnimationState.SetAnimation(0, animationName, true);
        petSpine.Update(0);
    }

    /// <summary>
    /// Plays animationName once, then the optional followAnimation, then loops Idle. Both queued
    /// entries use delay, and an empty followAnimation is skipped.
    /// </summary>
    public void SetPetAnimation(string animationName, int delay = 0, string followAnimation ="" )
    {
        petSpine.Initialize(false);
        petSpine.AnimationState.SetAnimation(0, animationName, false);
        if (followAnimation != string.Empty)
        {
            petSpine.AnimationState.AddAnimation(0, followAnimation, false, delay);
        }
        petSpine.AnimationState.AddAnimation(0, "Idle", true, delay);
        petSpine.Update(0);
    }

    public void SetPetPreStealAnimation()
    {
        petSpine.AnimationState.SetAnimation(0, "Steal_Pre", false);
        petSpine.Update(0);
    }

    public void SetPetStealAnimation(Vector3 pos)
    {
        petSpine.transform.position = new Vector3(pos.x, pos.y, petSpine.transform.position.z);
        petSpine.Initialize(false);
        // The follower is disabled so it does not pull the pet back to its bone. Update(0.2f)
        // starts the swing 0.2 s into the animation.
        petSpine.GetComponent<Spine.Unity.BoneFollower>().enabled = false;
        petSpine.AnimationState.SetAnimation(0, "Steal_Swing", false);
        petSpine.AnimationState.Update(0.2f);
    }

    public void ResetPetFromSteal()
    {
        petSpine.Initialize(false);
        petSpine.GetComponent<Spine.Unity.BoneFollower>().enabled = true;
    }

    public void DeactivatePet()
    {
        petReactionButton.gameObject.Deactivate();
        petSpine.gameObject.SetActive(false);
    }

    public void ActivatePet()
    {
        petReactionButton.gameObject.Activate();
        petSpine.gameObject.SetActive(true);
    }

    public void PetReactionButton()
    {
        // The pet reacts only on the Roulette screen and only when it is not already laughing, so
        // repeated taps neither restart the laugh nor add extra quest progress.
        if (app.hudManager.screenNavigationHandler.currentBottomGameScreen == BottomGameScreens.Roulette)
        {
            if (petSpine.AnimationName != "Laugh")
            {

                SetPetAnimation("Laugh");
                app.controller.questController.EventProgress(QuestType.ClickAction, QuestSources.Pet, "Any");
            }
        }
    }
}
