using UnityEngine;

public class TutorialInteractionManager : InteractionManager
{
    /// <summary>
    /// Gestures stay off until the game status is past the tutorial.
    /// </summary>
    public override void EnableGestures()
    {
        if (app.gameStatus > GameStatus.TUTORIAL_REVENGE)
        {
            base.EnableGestures();
        }
    }

    /// <summary>
    /// Left empty, so the back button has no effect while this manager is in use.
    /// </summary>
    public override void BackButton()
    {
    }
}
