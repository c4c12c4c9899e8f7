/*
 * Shows the four-page idle-screen tutorial message with a cat sound, and records the IdleScreen
 * tutorial as done in the user database as soon as the message opens.
 */
using System.Collections.Generic;
using UnityEngine;

public class IdleTutorialManager : MVCElement
{
    public TutorialMessageHUD idleTutorialMessageHUD;

    public void StartIdleTutorial()
    {
        SetupMessageHUD();
    }

    /// <summary>
    /// Runs when this component is disabled or its object destroyed, and turns touch input back on
    /// across the HUD.
    /// </summary>
    void OnDisable()
    {
        app.hudManager.interactionManager.EnableAllTouches();
    }

    public void SetupMessageHUD()
    {
        List<string> _textList = new List<string>();
        _textList.Add(Localization.Instance.GetText("tutorial_idle_1a"));
        _textList.Add(Localization.Instance.GetText("tutorial_idle_1b"));
        _textList.Add(Localization.Instance.GetText("tutorial_idle_1c"));
        _textList.Add(Localization.Instance.GetText("tutorial_idle_1d"));

        SoundManager.instance.PlaySoundEffect("Play_Cat_Tutorial");
        idleTutorialMessageHUD.OpenTutorialMessage(_textList);
        UserDB.UpdateInGameTutorial(DBData.InGamePlayTutorial.IdleScreen);
    }
}
