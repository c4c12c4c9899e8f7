/*
 * Runs the treasure tutorial. With the back button blocked, the key timer is set to its full limit
 * and a three-page message plays with turtle sounds. A hand then points at the key claim button on
 * the treasures HUD. Tapping it claims the keys, removes this object, restores input and records
 * the TreasureScreen tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureTutorialManager : MVCElement
{
    public TutorialMessageHUD treasureTutorialMessageHUD;
    public TutorialHandManager treasureTutorialHandManager;

    public void StartTreasureTutorial()
    {
        app.hudManager.interactionManager.BlockBackButton = true;

        app.model.TreasuresModel.SecondsToKey = app.model.TreasuresModel.TotalSecondsLimit;
        SetupMessageHUD();
    }

    public void SetupMessageHUD()
    {
        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_treasure_1a"));
        _textList.Add(Localization.Instance.GetText("tutorial_treasure_1b"));
        _textList.Add(Localization.Instance.GetText("tutorial_treasure_1c"));

        SoundManager.instance.PlaySoundEffect("Play_Turtle_Tutorial");
        
        // Half a second later the looping Play_Turtle_Sleeping effect is stopped; its name is
        // passed as the argument to StopLoopingFX.
        this.ExecuteDelayed(SoundManager.instance.StopLoopingFX, "Play_Turtle_Sleeping", 0.5f);

        treasureTutorialMessageHUD.OpenTutorialMessage(_textList, OnTutorialMessagesOver);
    }

    void OnTutorialMessagesOver()
    {
        // Needs an active TreasuresHUDHandler in the scene; FindObjectOfType returns null
        // otherwise and placing the hand then throws.
        TreasuresHUDHandler _treasuresHUDHandler = FindObjectOfType<TreasuresHUDHandler>();

        app.hudManager.interactionManager.DisableAllTouches();

        treasureTutorialHandManager._currentHandAction = ClaimKeys;
        treasureTutorialHandManager.SetHandTapGesture();
        treasureTutorialHandManager.SetHandPosition(_treasuresHUDHandler.keyClaimButton.transform.position);
        treasureTutorialHandManager.EnableHand();

        // The sleeping sound starts again once the hand is shown.
        SoundManager.instance.PlaySoundEffect("Play_Turtle_Sleeping");
    }

    void ClaimKeys()
    {
        TreasuresHUDHandler _treasuresHUDHandler = FindObjectOfType<TreasuresHUDHandler>();
        _treasuresHUDHandler.ClaimKeys();

        // Destroy is deferred to the end of the frame, so the input cleanup and the tutorial
        // record below still run.
        Destroy(this.gameObject);
        app.hudManager.interactionManager.EnableAllTouches();
        app.hudManager.interactionManager.DisableGestures();
        app.hudManager.interactionManager.BlockBackButton = false;

        UserDB.UpdateInGameTutorial(DBData.InGamePlayTutorial.TreasureScreen);
    }
}
