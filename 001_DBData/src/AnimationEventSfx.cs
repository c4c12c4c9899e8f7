/*
 * Plays or stops sounds named in m_soundNames by index, and stops background music, all through
 * SoundManager.instance.
 */
using UnityEngine;

public class AnimationEventSfx : MonoBehaviour
{
    public string[] m_soundNames;
    /** @brief Plays a Node sound name **/
    public void PlaySfx(int soundIndex)
    {
        // An index at or beyond the array length is ignored, so no sound plays.
        if (soundIndex < m_soundNames.Length)
        {
            SoundManager.instance.PlaySoundEffect(m_soundNames[soundIndex]);
        }
    }
    public void StopSound(int soundIndex)
    {
        if (soundIndex < m_soundNames.Length)
        {
            SoundManager.instance.StopLoopingFX(m_soundNames[soundIndex]);
        }
    }

    public void StopMusic()
    {
        SoundManager.instance.StopBGMusic();
    }
}
