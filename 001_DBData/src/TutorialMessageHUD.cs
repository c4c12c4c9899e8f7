/*
 * Shows a tutorial speech bubble that pages through a copied list of texts, optionally queuing
 * Spine animations first. Each page types out while the button stays disabled for 0.75 seconds,
 * and after timeToClose more seconds CheckForTextOver runs. CheckForTextOver finishes the typing
 * effect, then shows the next page or closes the bubble. Closing resumes the current tutorial
 * sequencer, if one exists, and invokes the stored callback.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageHUD : MonoBehaviour
{
    public SkeletonGraphic tutorialMessageSpine;
    public TextMeshProUGUI messageTextCompoment;
    public List<string> messageTextList;

    Action callbackAction;
    Button button;

    /// <summary>
    /// Holds the current timer so it can be stopped when paging or closing early.
    /// </summary>
    IEnumerator closeTimerRoutine;
    
    [HideInInspector]
    float timeToClose = 10;
    float defaultTimeToClose = 10;

    public void OpenTutorialMessage(List<string> textList)
	{
        OpenTutorialMessage(textList, null, null);
	}

    public void OpenTutorialMessage(List<string> textList, Action callbackAction)
    {
        OpenTutorialMessage(textList, null, callbackAction);
    }

    public void OpenTutorialMessage(List<string> textList, List<string> animationKeys, Action callbackAction)
    {
        if(animationKeys != null)
        {
            SetSpineAnimation(
                animationKeys
                );
        }

        SetupTexts(textList);
        SetMessageText();
        gameObject.Activate();

        closeTimerRoutine = Co_CloseTimer();
        StartCoroutine(closeTimerRoutine);

        this.callbackAction = callbackAction;
    }

    void SetupTexts(List<string> textList)
	{
        // A fresh copy is built because shown pages are removed from it, which leaves the caller's
        // list unchanged.
        messageTextList = new List<string>();
        for (int i = 0; i < textList.Count; i++)
        {
            messageTextList.Add(textList[i]);
        }
	}

    public void SetMessageText()
	{
        if (!button)
        {
            button = GetComponent<Button>();
        }
        button.interactable = false;

        // Needs at least one remaining entry; the shown page is then removed, so index 0 is always
        // the next page.
        messageTextCompoment.text = messageTextList[0];
            messageTextCompoment.ShowAsTyperWritter(0.01f, 0.5f);
        messageTextList.RemoveAt(0);
	}
    
    IEnumerator Co_CloseTimer()
    {
        yield return new WaitForSeconds(0.75f);

        if (!button)
        {
            button = GetComponent<Button>();
        }
        button.interactable = true;

        yield return new WaitForSeconds(timeToClose);
        CheckForTextOver();
    }

    public void CheckForTextOver()
	{
        messageTextCompoment.FinishTypeWritter(() => {
            // The old timer is stopped before a new one starts, so only one countdown runs at a
            // time.
            StopCoroutine(closeTimerRoutine);
            if(messageTextList.Count<=0)
			{
                CloseTutorialMessage();
            } else
			{
                SetMessageText();

                closeTimerRoutine = Co_CloseTimer();
                StartCoroutine(closeTimerRoutine);
            }
        });
	}

	public void CloseTutorialMessage()
	{
        TutorialManager t = FindObjectOfType<TutorialManager>();

        gameObject.Deactivate();
        if (closeTimerRoutine != null)
            StopCoroutine(closeTimerRoutine);
        if (t && t._currentSequencer != null)
            t._currentSequencer.ResumeSequence();
        if (callbackAction!=null)
            callbackAction();
    }

    void SetSpineAnimation(List<string> animationKeys)
	{
        tutorialMessageSpine.Initialize(false);
        // A single key loops; with more keys, the first plays once and the rest queue on track 0.
        // For example, keys A, B and C play A and B once and then loop C.
        tutorialMessageSpine.AnimationState.SetAnimation(0, animationKeys[0], animationKeys.Count <= 1);
        for (int i = 1; i < animationKeys.Count - 1; i++)
        {
            tutorialMessageSpine.AnimationState.AddAnimation(0, animationKeys[i], false, 0);
        }
        if (animationKeys.Count > 1)
        {
            tutorialMessageSpine.AnimationState.AddAnimation(0, animationKeys[animationKeys.Count - 1], true, 0);
        }
        // A zero-time update applies the first animation's pose immediately.
        tutorialMessageSpine.AnimationState.Update(0);
    }
}
