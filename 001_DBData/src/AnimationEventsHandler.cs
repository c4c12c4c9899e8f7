/*
 * Forwards animation event calls to the sound manager and to the app's in-game notifications.
 */
using UnityEngine;

public class AnimationEventsHandler : MVCElement
{
    public void PlaySoundEffect(string SFXName)
    {
        SoundManager.instance.PlaySoundEffect(SFXName);
    }

    public void SendNotification(string notification)
    {
        app.InGamePlayNotify(notification);
    }
}
