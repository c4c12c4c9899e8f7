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
    /// The back button stays off until the game status is past the tutorial; this manager stays in
    /// use for the rest of that session.
    /// </summary>
    public override void BackButton()
    {
        if (app.gameStatus > GameStatus.TUTORIAL_REVENGE)
        {
            base.BackButton();
        }
    }
}
