/*
 * Walks the player through levelling up a pet. A message leads to a hand on the main options
 * button, then to the pets button, the pet list, its first entry, the pet popup for the Pig and
 * its level-up button. Each hand tap or closed message starts the next step through a callback, so
 * the steps run strictly in order. Touches are disabled again at every step, so the tutorial
 * hand's button is what the player taps. The end unlocks input, records the PetRoom and Missions
 * tutorials together, clears both popups' first-time flags and brings back the shop buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetLevelTutorialManager : MVCElement
{
    public TutorialMessageHUD petLevelTutorialMessageHUD;
    public TutorialHandManager petLevelTutorialHandManager;

    public void StartPetLevelTutorial()
    {
        SetupMessageHUD();
        app.hudManager.interactionManager.DisableAllTouches();
        app.hudManager.interactionManager.BlockBackButton = true;
    }

    public void SetupMessageHUD()
    {
        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_petLevelUp_1"));

        SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
        petLevelTutorialMessageHUD.OpenTutorialMessage(_textList, HandToOpenMenu);
    }

    void HandToOpenMenu()
    {
        Vector3 _position = app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.mainButton.transform.position;
        app.hudManager.interactionManager.DisableAllTouches();

        petLevelTutorialHandManager._currentHandAction = OpenMenu;
        petLevelTutorialHandManager.SetHandTapGesture();
        // The fingertip sits 15 units right of the main button and is turned 120 degrees about Z.
        petLevelTutorialHandManager.SetHandPosition(new Vector3(_position.x + 15.0f, _position.y, _position.z));
        petLevelTutorialHandManager.SetHandRotation(new Vector3(0, 0, 120));
        petLevelTutorialHandManager.EnableHand();
    }

    void OpenMenu()
    {
        app.hudManager.screenNavigationHandler.MoveMainOptionsMenuByButton();
        app.hudManager.interactionManager.DisableAllTouches();

        this.ExecuteDelayed(() =>
            {
                Vector3 _position = app.inGameObjectReferences.petsButtonReference.transform.position;

                petLevelTutorialHandManager._currentHandAction = OpenPetList;
                petLevelTutorialHandManager.SetHandTapGesture();
                // Rotation stays on the fingertip transform, so the 120-degree turn from
                // HandToOpenMenu is undone here.
                petLevelTutorialHandManager.SetHandRotation(Vector3.zero);
                // Offset 3 units left and 3 down from the pets button.
                petLevelTutorialHandManager.SetHandPosition(new Vector3(_position.x - 3.0f, _position.y - 3.0f, _position.z));
                petLevelTutorialHandManager.EnableHand();
            }, 1.0f);
    }

    void OpenPetList()
    {
        // List scrolling stays off while the hand points at the first entry, so that entry does
        // not move from under it. OpenPetRoom turns scrolling back on.
        app.hudManager.popUpsHandler.petListPopup.m_scrollRect.enabled = false;

        app.hudManager.popUpsHandler.petListPopup.Open(() =>
            {
                List<string> _textList = new List<string>();
                _textList.Add(Localization.Instance.GetText("tutorial_petLevelUp_2"));

                SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
                petLevelTutorialMessageHUD.OpenTutorialMessage(_textList, HandToPetRoom);
            });
    }

    void HandToPetRoom()
    {
        // GetChild(0) is the first item in the list content; with no children Unity throws here.
        Vector3 _position = app.hudManager.popUpsHandler.petListPopup.m_pnlContent.transform.GetChild(0).position;
        app.hudManager.interactionManager.DisableAllTouches();

        petLevelTutorialHandManager._currentHandAction = OpenPetRoom;
        petLevelTutorialHandManager.SetHandTapGesture();
        petLevelTutorialHandManager.SetHandPosition(new Vector3(_position.x - 3.0f, _position.y - 5.0f, _position.z));
        petLevelTutorialHandManager.EnableHand();
    }

    void OpenPetRoom()
    {
        app.hudManager.popUpsHandler.petListPopup.m_scrollRect.enabled = true;
        // List.Find gives null when the user owns no pet of type Pig.
        app.hudManager.popUpsHandler.petPopup.OpenPanel(app.model.UserModel.pets.Find(p => p.PetType == PetType.Pig));

        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_petLevelUp_3a"));
        _textList.Add(Localization.Instance.GetText("tutorial_petLevelUp_3b"));

        SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
        petLevelTutorialMessageHUD.OpenTutorialMessage(_textList, HandToLevelUp);
    }

    void HandToLevelUp()
    {
        Vector3 _position = app.hudManager.popUpsHandler.petPopup.m_levelUpButton.transform.position;
        app.hudManager.interactionManager.DisableAllTouches();

        petLevelTutorialHandManager._currentHandAction = LevelUpPet;
        petLevelTutorialHandManager.SetHandTapGesture();
        petLevelTutorialHandManager.SetHandPosition(new Vector3(_position.x - 2.0f, _position.y, _position.z));
        petLevelTutorialHandManager.EnableHand();
    }

    void LevelUpPet()
    {
        app.hudManager.interactionManager.DisableAllTouches();
        // This object's Image is hidden while the level-up runs and is shown again in the
        // callback, just before the last message.
        GetComponent<Image>().enabled = false;

        app.hudManager.popUpsHandler.petPopup.TutorialLevelUp(() =>
            {
                List<string> _textList = new List<string>();

                GetComponent<Image>().enabled = true;

                SoundManager.instance.PlaySoundEffect("Play_Owl_Tutorial");
                _textList.Add(Localization.Instance.GetText("tutorial_petLevelUp_4"));
                petLevelTutorialMessageHUD.OpenTutorialMessage(_textList, EndTutorial);
            });    
    }

    void EndTutorial()
    {
        Destroy(this.gameObject);
        app.hudManager.interactionManager.EnableAllTouches();
        app.hudManager.interactionManager.DisableGestures();
        app.hudManager.interactionManager.BlockBackButton = false;

        // Missions is recorded here too, and the quests popup's first-time flag cleared, so
        // finishing this tutorial also counts as finishing the missions one.
        UserDB.UpdateInGameTutorial(DBData.InGamePlayTutorial.PetRoom);
        UserDB.UpdateInGameTutorial(DBData.InGamePlayTutorial.Missions);

        app.hudManager.popUpsHandler.petQuestsPopup.isFirstTime = false;
        app.hudManager.popUpsHandler.petPopup.isFirstTime = false;

        // MissionsTutorialManager hides the shop buttons at its start and never shows them again,
        // so they come back here.
        app.hudManager.upperHUDHandler.SetShopButtonsActive(true);
    }
}
