/*
 * Plays the intro cinematic and then hands control to the main scene. StartScene passes the intro
 * a callback that sets cinematicEnded, and WaitForEndCinematic polls that flag once per frame.
 * Once the flag is set, it switches the music, checks social logins, shows the already-loaded main
 * scene and unloads this one. NameChanged then starts the tutorial through TutorialManager.
 */
using System.Collections;
using UnityEngine;

public class MVCIntroScene : MVCScene
{
    public IntroNavigation m_introNavigation;

    private bool cinematicEnded;

    public override void StartScene()
    {
        gameObject.Activate();

        m_introNavigation.StartIntro(() => { cinematicEnded = true; });

        StartCoroutine(WaitForEndCinematic());
    }

    IEnumerator WaitForEndCinematic()
    {
        while (!cinematicEnded)
        {
            yield return null;
        }

        SoundManager.instance.CrossFadeMusics("Music_Idle", true);

        SocialManager.instance.CheckSocialConnections((fbLogin, gpLogin) =>
        {
            MVCMainScene m_mainScene = application.loadedScenes[Scenes.MainScene] as MVCMainScene;
            m_mainScene.SetupAfterIntro();
            m_mainScene.gameObject.Activate();
            application.scenesManager.UnloadScene(Scenes.IntroScene);

            // Without a Facebook or Google login the player picks a display name first, and the
            // tutorial then starts whatever the popup reports.
            if (fbLogin || gpLogin)
            {
                NameChanged();
            }
            else
            {
                m_mainScene.hudManager.popUpsHandler.changeDisplayNamePopup.Open(false, (nameChanged) => {
                    NameChanged();
                });
            }
        });
    }

    void NameChanged()
    {
        TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();

        // Start TUTORIAL:
        tutorialManager.SetGameStatus(GameStatus.TUTORIAL_START);
        tutorialManager.FinishRedirectTutorialFlow();
    }

}
