/*
 * Drives the pet missions panel. It opens and closes the panel and keeps one reusable quest row
 * per PetType. It slides the panel to an open, closed or fully hidden x, and it shows the HUD
 * button only when island progress allows and no lock is set. Open pushes BackButton onto the
 * back-button priority stack and Close pops it; MovePanel pops it first and pushes it again only
 * at the end of an opening move. LoadContent shifts the rows aside while FillQuests waits for
 * every row to report ready, then refreshes the ad-skip buttons and restores the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestHUDManager : MVCElement
{
    [SerializeField]
    private GameObject m_questItemPrefab = null;
    [SerializeField]
    private GameObject m_notificationIcon = null;
    [SerializeField]
    private Transform m_questItemContent = null;
    [SerializeField]
    private GameObject m_questPanel = null;
    [SerializeField]
    private GameObject m_loadingObject = null;
    [SerializeField]
    private GameObject m_progressIndicatorContainer = null;
    [SerializeField]
    private GameObject m_progressPrefab = null;
    [SerializeField]
    private AdsTimerView adsView = null;

    /// <summary>
    /// Public and only read here; together with the island requirement it gates the missions
    /// tutorial.
    /// </summary>
    public bool isFirstTime;
    /// <summary>
    /// True when the tutorial was due but had to wait because the roulette screen was not current
    /// or was spinning. The next CheckAndSetupMissionsTutorial call then starts it, and
    /// GoToMissionsTutorial clears the flag.
    /// </summary>
    private bool hasTutorial;
    /// <summary>
    /// While true, CheckMissionsAvailability keeps the panel button hidden even when the island
    /// requirement is met.
    /// </summary>
    private bool isPanelLocked;

    /// <summary>
    /// Saved by LoadContent before it shifts the rows away; EndLoad puts it back.
    /// </summary>
    private Vector3 contentOriginalPos;

    /// <summary>
    /// Rows are created on the first fill and reused on later opens, so each pet type has one row.
    /// </summary>
    private Dictionary<PetType, PetQuestItem> m_questItems = new Dictionary<PetType, PetQuestItem>();

    private void Awake()
    {
        // Starts hidden; Open is what shows it.
        m_questPanel.SetActive(false);
    }

    public void Open()
    {
        FlowManager.SetScreen(FlowManager.screen.PetMissions);
        m_questPanel.SetActive(true);
        SoundManager.instance.TransitionAudioSnapshots("Generic Overlay", SoundManager.instance.shortSnapshotTransitionTime);

        app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

        //Fill missions
        LoadContent();
    }

    public void BackButton()
    {
        // Presses are ignored while the panel is not in the active hierarchy; closing goes through
        // the screen navigation handler rather than straight to Close.
        if (gameObject.activeInHierarchy)
        {
            app.hudManager.screenNavigationHandler.MoveMissionsMenuByButton();
        }
    }

    public GameObject m_panelButton;

    public void ForceHidePanel()
    {
        m_panelButton.Deactivate();
    }

    /// <summary>
    /// The lock wins over progress: the button is shown and made clickable only at or above the
    /// missions unlock island and only while no LockPanel call is in effect.
    /// </summary>
    public void CheckMissionsAvailability()
    {
        //If player is not allowed, deactivate menu
        if (app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions && !isPanelLocked)
        {
            m_panelButton.GetComponent<Button>().interactable = true;
            m_panelButton.Activate();
        }
        else
        {
            m_panelButton.Deactivate();
        }
    }

    public void LockPanel()
    {
        isPanelLocked = true;
        m_panelButton.Deactivate();
    }

    public void UnlockPanel()
    {
        isPanelLocked = false;
        // Re-runs the island check instead of showing the button outright, so unlocking before the
        // requirement is met leaves it hidden.
        CheckMissionsAvailability();
    }

    /// <summary>
    /// With ignoreActivated false, an icon that is already showing stays on whatever the quests
    /// say. With it true, the icon is cleared and comes back only if some quest is Completed or
    /// forceNotification is set. A hidden icon is recomputed the same way.
    /// </summary>
    public void CheckNotificationIcon(bool ignoreActivated, bool forceNotification = false)
    {
        if (m_notificationIcon.activeInHierarchy)
        {
            if (ignoreActivated)
                m_notificationIcon.Deactivate();
        }
        else
        {
            m_notificationIcon.Deactivate();
        }

        //Check if player has completed quests
        for (int i = 0; i < app.model.QuestsModel.QuestList.Count; i++)
        {
            if (app.model.QuestsModel.QuestList[i].QuestState == QuestStates.Completed)
            {
                m_notificationIcon.Activate();
            }
        }

        if (forceNotification)
            m_notificationIcon.Activate();
    }

    public void LoadContent()
    {
        m_loadingObject.Activate();
        m_questItemContent.gameObject.Deactivate();

        contentOriginalPos = m_questItemContent.localPosition;
        // Adds twice the panel's rect width to the rows' world x while they load; EndLoad restores
        // the saved local position.
        m_questItemContent.position = new Vector3(m_questItemContent.position.x + (GetComponent<RectTransform>().rect.width * 2f), m_questItemContent.position.y);

        // Ad-skip buttons are refreshed before EndLoad shows the rows.
        FillQuests(
            () =>
            {
                QuestSkippedByAdsCB();
                EndLoad();
            });
    }

    private void EndLoad()
    {
        m_loadingObject.Deactivate();
        m_questItemContent.gameObject.Activate();
        m_questItemContent.localPosition = contentOriginalPos;
    }

    /// <summary>
    /// Each row's Setup reports back when ready. Once the count reaches the number of PetType
    /// values, fillCB runs one second later. If a row never reports back, fillCB does not run and
    /// the loading object stays on.
    /// </summary>
    private void FillQuests(Action fillCB = null)
    {
        var petCount = Enum.GetValues(typeof(PetType)).Length;
        var loadCount = 0;
        foreach (PetType type in Enum.GetValues(typeof(PetType)))
        {
            if (!m_questItems.ContainsKey(type))
            {
                GameObject newItem = GameObject.Instantiate(m_questItemPrefab, m_questItemContent, false);
                m_questItems.Add(type, newItem.GetComponent<PetQuestItem>());
            }

            m_questItems[type].Setup(type,
                () =>
                {
                    loadCount++;
                    if (loadCount >= petCount)
                    {
                        if (fillCB != null)
                            this.ExecuteDelayed(fillCB, 1f);
                    }
                });
        }
    }

    public void Close()
    {
        FlowManager.BackPreviousScreen(FlowManager.screen.PetMissions);
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);
        m_questPanel.SetActive(false);
    }

    private bool isHidden;

    /// <summary>
    /// goHide wins over goOpen. int1Byte is 0 when opening and 1 otherwise, so with a 400 wide
    /// panel, open gives x 0, close gives 425 and hide gives 800. Close and the audio snapshot
    /// revert happen only for a close from a non-hidden state. isHidden is written last, so these
    /// checks see the state from before this call.
    /// </summary>
    public void MovePanel(bool goOpen, bool goHide, bool instant)
    {
        // Stays non-interactive until the move ends, which blocks another press mid-slide.
        m_panelButton.GetComponent<Button>().interactable = false;
        app.hudManager.interactionManager.RemoveBackButtonPriority(BackButton);

        RectTransform rt = gameObject.GetComponent<RectTransform>();

        byte int1Byte = (goOpen ? (byte)0 : (byte)1);

        float positionX = goHide ? rt.rect.width * 2 : (rt.rect.width + 25) * int1Byte;

        if (goOpen == false && goHide == false && isHidden == false)
            SoundManager.instance.TransitionBackSnapshot(SoundManager.instance.shortSnapshotTransitionTime);

        if (instant)
        {
            rt.anchoredPosition = new Vector2(positionX, 0);

            if (goOpen == false && goHide == false && isHidden == false)
                Close();
            m_panelButton.GetComponent<Button>().interactable = true;
            if (goOpen == true)
                app.hudManager.interactionManager.AddBackButtonPriority(BackButton);
        }
        else
        {
            // iTween calls MoveMissionGuiElement by its name on each update, so renaming that
            // method stops the slide.
            iTween.ValueTo(rt.gameObject, iTween.Hash(
                            "from", rt.anchoredPosition,
                            "to", new Vector2(positionX, 0),
                            "time", 0.5f,
                            "easeType", "EaseInSine",
                            "onupdatetarget", gameObject,
                            "onupdate", "MoveMissionGuiElement"));
            // 0.6 s lets the 0.5 s tween finish before closing or re-enabling the button.
            this.ExecuteDelayed(() =>
            {
                if (goOpen == false && goHide == false && isHidden == false)
                    Close();
                m_panelButton.GetComponent<Button>().interactable = true;
                if (goOpen == true)
                    app.hudManager.interactionManager.AddBackButtonPriority(BackButton);

            }, 0.6f);
        }

        isHidden = goHide;
    }

    /// <summary>
    /// Spawns an indicator only while the container is active in the hierarchy; calls made while it
    /// is hidden are dropped. Each call adds a new instance.
    /// </summary>
    public void ProgressIndicator(PetType petType, bool isCompleted)
    {
        if (m_progressIndicatorContainer.activeInHierarchy == true)
        {
            GameObject prgressIndicator = GameObject.Instantiate(m_progressPrefab, m_progressIndicatorContainer.transform);
            prgressIndicator.GetComponent<MissionProgressItem>().Setup(petType, isCompleted);
        }
    }

    public void MoveMissionGuiElement(Vector2 position)
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();

        rt.anchoredPosition = position;
    }

    /// <summary>
    /// Runs after the rows are ready. It refreshes every row first. While the watched-ad count is
    /// below the server's PetQuestAdsMaxAmount, it requests a rewarded video whose last two
    /// callbacks both refresh all buttons. At the limit, only the ads timer view is set up.
    /// </summary>
    public void QuestSkippedByAdsCB()
    {
        DisableAllSkips();

        if (app.model.UserModel.UserQuests.AdsAmountWatched < app.serverJsonManager.GetIntField("PetQuestAdsMaxAmount"))
        {
            AdsPlugin.Instance.VideoReward(false, () => { }, (code) => { SetupAllButtons(); }, () => { SetupAllButtons(); });
        }
        else
        {
            adsView.Setup();
        }
    }

    /// <summary>
    /// Refreshes each row's button. Below the ad limit it then makes that row's skip button
    /// non-interactive and sets up the ads view again, once per row.
    /// </summary>
    public void DisableAllSkips()
    {
        foreach (var item in m_questItems.Keys)
        {
            m_questItems[item].UpdateButton();

            if (app.model.UserModel.UserQuests.AdsAmountWatched < app.serverJsonManager.GetIntField("PetQuestAdsMaxAmount"))
            {
                m_questItems[item].SetSkipButtonInteractable(false);
                adsView.Setup();
            }
        }
    }

    public void SetupAllButtons()
    {
        foreach (var item in m_questItems.Keys)
        {
            m_questItems[item].UpdateButton();
        }

        adsView.Setup();
    }

    /// <summary>
    /// Same gate as the tutorial check but without the roulette screen condition, so it can return
    /// true while CheckAndSetupMissionsTutorial would defer.
    /// </summary>
    public bool StartupCheckMissionsTutorial()
    {
        if (isFirstTime && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions)
            return true;
        else
            return false;
    }

    /// <summary>
    /// With nothing pending there are three cases. If not eligible, tutorialCB runs. If eligible on
    /// a roulette screen that is not spinning, the tutorial starts without tutorialCB. If eligible
    /// elsewhere, the tutorial is marked pending and tutorialCB runs. With one pending, the next
    /// call starts it regardless of screen or eligibility and skips tutorialCB.
    /// </summary>
    public void CheckAndSetupMissionsTutorial(Action tutorialCB = null)
    {
        if (!hasTutorial)
        {
            if (isFirstTime && app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions)
            {
                if (FlowManager.CurrentOpenedScreen == FlowManager.screen.Roulette.ToString() && !app.model.RouletteModel.rouletteReference.isSpinning)
                {
                    GoToMissionsTutorial();
                }
                else
                {
                    hasTutorial = true;
                    if (tutorialCB != null)
                        tutorialCB();
                }
            }
            else if (tutorialCB != null)
                tutorialCB();
        }
        else
        {
            GoToMissionsTutorial();
        }
    }

    private void GoToMissionsTutorial()
    {
        // Clears the pending flag before spawning a fresh tutorial panel under the HUD tutorial
        // container.
        hasTutorial = false;
        MissionsTutorialManager tutorialReference = Asset.Load<MissionsTutorialManager>("Tutorial/pnlMissionsTutorial");
        MissionsTutorialManager newTutorialManager = Instantiate(tutorialReference, app.hudManager.tutorialContainer.transform, false) as MissionsTutorialManager;
        newTutorialManager.StartMissionsTutorial();
    }
}
