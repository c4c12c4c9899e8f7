/*
 * Cleans up a one-shot sound object. After the delay set on it, it plays the AudioSource if the
 * delay is above zero. Once the clip has finished, it destroys the object or returns the source to
 * SoundManager's pool.
 */
using UnityEngine;

public class SoundDisabler : MVCElement
{
    public float soundDuration;
    public AudioSource audioSource;
    public float delay;
    public SoundManager.SFXPool pool;
    public void Start()
    {
        audioSource = this.GetComponent<AudioSource>();
        Invoke("DestroySound", delay);
        pool = SoundManager.instance.pool;
    }

    void DestroySound()
    {
        // With zero delay, nothing is played here.
        if (delay > 0)
        {
            audioSource.Play();
        }

        if (audioSource.clip != null)
        {
            // Adds 0.1 seconds so cleanup happens after the clip ends. With no clip, the
            // serialized soundDuration is used.
            soundDuration = audioSource.clip.length + 0.1F;
        }

        // Looping sources are never cleaned up here.
        if (!audioSource.loop)
        {

            if (pool == null)
            {
                Destroy(gameObject, soundDuration);
            }
            else
            {
                this.ExecuteDelayed(() => { PushToPool(); }, soundDuration);
            }
        }
    }

    void PushToPool()
    {
        pool.Push(audioSource);
        this.enabled = false;
        gameObject.Deactivate();
    }

}
