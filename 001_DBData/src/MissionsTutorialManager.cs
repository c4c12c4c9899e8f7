/*
 * Guides the player through the missions menu, one step at a time. Back button, shop buttons and
 * touches are locked and a tutorial quest is set. Then a one-page message, a hand on the quests
 * panel button, the opened missions menu and a four-page message follow. Each step is started by
 * the callback of the step before, so they run strictly in order. The end unlocks input, records
 * the Missions tutorial and advances the app's startup steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionsTutorialManager : MVCElement
{
    public TutorialMessageHUD missionsTutorialMessageHUD;
    public TutorialHandManager missionsTutorialHandManager;

    public void StartMissionsTutorial()
    {
        app.hudManager.interactionManager.BlockBackButton = true;
        app.hudManager.upperHUDHandler.SetShopButtonsActive(false);
        app.hudManager.interactionManager.DisableAllTouches();
        // The first message appears only when the quest controller invokes this callback.
        app.controller.questController.SetTutorialQuest(() =>
            {
                SetupMessageHUD();
            });
    }

    public void SetupMessageHUD()
    {
        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_missions_1"));

        SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
        missionsTutorialMessageHUD.OpenTutorialMessage(_textList, OnTutorialMessagesOver);
    }

    void OnTutorialMessagesOver()
    {
        app.hudManager.interactionManager.DisableAllTouches();

        // The action is set before the hand is enabled, so the tap that the hand manager receives
        // runs OpenMissions.
        missionsTutorialHandManager._currentHandAction = OpenMissions;
        missionsTutorialHandManager.SetHandTapGesture();
        missionsTutorialHandManager.SetHandPosition(app.hudManager.popUpsHandler.petQuestsPopup.m_panelButton.transform.position);
        missionsTutorialHandManager.EnableHand();
    }

    void OpenMissions()
    {
        app.hudManager.screenNavigationHandler.MoveMissionsMenuByButton();
        app.hudManager.interactionManager.DisableAllTouches();

        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_missions_2a"));
        _textList.Add(Localization.Instance.GetText("tutorial_missions_2b"));
        _textList.Add(Localization.Instance.GetText("tutorial_missions_2c"));
        _textList.Add(Localization.Instance.GetText("tutorial_missions_2d"));

        // The second message opens one second after the menu move begins.
        this.ExecuteDelayed(() =>
            {
                missionsTutorialMessageHUD.OpenTutorialMessage(_textList, EndMissionsTutorial);
                SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
            }, 1.0f);
    }

    void EndMissionsTutorial()
    {
        // Unity defers Destroy to the end of the frame, so the cleanup below still runs.
        Destroy(this.gameObject);
        app.hudManager.interactionManager.EnableAllTouches();
        app.hudManager.interactionManager.DisableGestures();
        app.hudManager.interactionManager.BlockBackButton = false;

        UserDB.UpdateInGameTutorial(DBData.InGamePlayTutorial.Missions);
        app.hudManager.popUpsHandler.petQuestsPopup.isFirstTime = false;
        app.NextStartupStep();
    }
}
