/*
 * Runs the feature-unlocked popup, building each content hidden under the content parent and then
 * either queuing it through the Setup methods or showing it at once through the Show methods. Show
 * opens the FeatureUnlock screen, blocks touches, plays the lock-break Spine animation and reveals
 * one content. Close hides that content after a short delay. In queue mode it destroys the front
 * content and shows the next one until the queue is empty, while single mode goes straight to
 * FinishUnlock, which leaves the screen, restores touches and runs the stored callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;

public class FeatureUnlockedHUDHandler : MVCElement 
{
    public Transform m_contentParent;
    public Animator m_unlockAnimator;
    public SkeletonGraphic m_lockSpine;

    public CardsUnlockedContent m_cardsUnlockedPrefab;
    public PetCardsUnlockedContent m_petCardsUnlockedPrefab;
    public PetUnlockedContent m_petUnlockedPrefab;
    public GenericImageUnlockedContent m_genericImageUnlockedPrefab;
    public PetChestUnlockedContent m_petChestUnlockedContent;

    /// <summary>
    /// Queue of hidden contents; in queue mode index 0 is the one on screen, and Close removes and
    /// destroys it.
    /// </summary>
    private List<FeatureUnlockedPopupContent> m_contentsToShow = new List<FeatureUnlockedPopupContent>();

    private GameObject m_childShowing;
    /// <summary>
    /// Callback that FinishUnlock runs once nothing is left to show; ShowInsta also appends the
    /// destruction of its popup to it.
    /// </summary>
    Action m_nothingToShow;
    /// <summary>
    /// Chooses the path Close takes: true advances the queue, false finishes at once.
    /// </summary>
    bool m_showQueue;

    #region setup popups
    public void SetupToShowCards(List<Card> cards)
    {
        // An empty card list adds no content, so no blank popup is queued.
        if (cards.Count <= 0)
            return;
        CardsUnlockedContent popup = Instantiate(m_cardsUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(cards);
        m_contentsToShow.Add(popup);
    }

    public void SetupToShowPetCards(DBData.Pet pet, List<Card> cards)
    {
        if (cards.Count <= 0)
            return;
        PetCardsUnlockedContent popup = Instantiate(m_petCardsUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(pet,cards);
        m_contentsToShow.Add(popup);
    }

    public void SetupPetUnlocked(List<PetType> petType, string localizationKey = "unlocked_desc_pet")
    {
        if (petType.Count <= 0)
            return;
        // Every listed pet is levelled up, but the popup presents only the first one; for two
        // pets, both level up and one content is queued.
        for (int i = 0; i < petType.Count; i++)
        {
            app.controller.petController.LevelUpPet(petType[i], null);
        }
        PetUnlockedContent popup = Instantiate(m_petUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(petType[0], localizationKey);
        m_contentsToShow.Add(popup);
    }

    public void SetupGenericImageUnlocked(GenericImageUnlockedContent.type type)
    {
        GenericImageUnlockedContent popup = Instantiate(m_genericImageUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(type);
        m_contentsToShow.Add(popup);
    }

    public void SetupPetChestUnlocked(PetChest petChest)
    {
        PetChestUnlockedContent popup = Instantiate(m_petChestUnlockedContent, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(petChest);
        m_contentsToShow.Add(popup);
    }


    #endregion

    #region show popups

    public void ShowPetUnlocked(PetType petType, string localizationKey = "unlocked_desc_pet", Action onClose = null)
    {
        PetUnlockedContent popup = Instantiate(m_petUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(petType, localizationKey);
        ShowInsta(popup.gameObject, onClose);
    }

    public void ShowGenericImageUnlocked(GenericImageUnlockedContent.type type, Action onClose = null)
    {
        GenericImageUnlockedContent popup = Instantiate(m_genericImageUnlockedPrefab, m_contentParent);
        popup.gameObject.Deactivate();
        popup.Setup(type);
        ShowInsta(popup.gameObject, onClose);
    }


    public void ShowInsta(GameObject popup, Action nothingToShow)
    {
        // Single mode makes Close finish instead of touching the queue, and the popup is destroyed
        // after the caller's onClose runs.
        m_showQueue = false;
        m_nothingToShow = nothingToShow;
        m_nothingToShow += new Action(() => { Destroy(popup); });
        Show(popup);
    }

    public void ShowQueuePopup(Action nothingToShow)
    {
        m_showQueue = true;
        m_nothingToShow = nothingToShow;
        // With nothing queued, the unlock finishes immediately but still returns from the screen
        // and runs the callback.
        if (m_contentsToShow.Count > 0)
            Show(m_contentsToShow[0].gameObject);
        else
            FinishUnlock();
    }

    void Show(GameObject popupObject)
    {
        // Switches screens only when needed, so showing the next queued content keeps the
        // FeatureUnlock screen open.
        if (FlowManager.CurrentOpenedScreen != FlowManager.screen.FeatureUnlock.ToString())
            FlowManager.SetScreen(FlowManager.screen.FeatureUnlock);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");
        app.hudManager.interactionManager.DisableAllTouches();
        this.gameObject.SetActive(true);
        m_unlockAnimator.SetTrigger("show");
        m_lockSpine.Initialize(false);
        SoundManager.instance.PlaySoundEffect("Play_LockBreak");
        // The animator's openScroll trigger fires only when the Unlock track completes.
        m_lockSpine.AnimationState.SetAnimation(0, "Unlock",false ).Complete +=(Spine.TrackEntry track)=> { m_unlockAnimator.SetTrigger("openScroll"); };
        popupObject.gameObject.Activate();
    }

    #endregion

    public void Close()
    {
        m_unlockAnimator.SetTrigger("hide");
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        // Deactivation and queue handling wait 0.5 so the hide animation can play. The same
        // callback is passed on each time, so it runs once, after the last content.
        this.ExecuteDelayed(() =>
        {
            gameObject.SetActive(false);
            if(m_showQueue)
            {
                if (m_contentsToShow.Count > 0)
                {
                    Destroy(m_contentsToShow[0].gameObject);
                    m_contentsToShow.RemoveAt(0);
                    ShowQueuePopup(m_nothingToShow);
                }
            }
            else
            {
                FinishUnlock();
            }

        }, 0.5f);
    }

    private void FinishUnlock()
    {
        FlowManager.BackPreviousScreen(FlowManager.screen.FeatureUnlock);
        app.hudManager.interactionManager.EnableAllTouches();
        if(m_nothingToShow != null)
            m_nothingToShow();
    }
}
