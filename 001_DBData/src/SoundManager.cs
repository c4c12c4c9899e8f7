/*
 * A scene-persistent singleton that plays one-shot sound effects, looping sounds and background
 * music through pooled AudioSources, and switches AudioMixer snapshots. Sounds are found by name
 * in SFXData lists. Each source taken from SFXPool is tracked by sound name in one of two
 * dictionaries, so the Stop methods can find it later. Music fades in and out in coroutines.
 * Snapshot changes can be saved on a stack and undone with TransitionBackSnapshot. Mute flags stop
 * new sounds and music from starting.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.Audio;
using System.Linq;


public class SoundManager : MonoBehaviour 
{
    
    
    /// <summary>
    /// The single live manager; SFXPool also uses it as the parent for the sources it creates.
    /// </summary>
    public static SoundManager instance;
    
    public List<SoundEffect> soundEffects = new List<SoundEffect>();
    public List<SoundEffect> musicsAndLoopables = new List<SoundEffect>();
    
    
    /// <summary>
    /// Keyed by sound name; a later sound with the same name replaces the entry, so only the newest
    /// source for each name is tracked.
    /// </summary>
    private Dictionary<string, AudioSource> activeMusicsAndLoopables = new Dictionary<string, AudioSource>();
    private Dictionary<string, AudioSource> activeSFX = new Dictionary<string, AudioSource>();
    public List<string> availableSnapshotsStrings = new List<string>();

    
    public List<AudioMixerSnapshot> availableSnapshots = new List<AudioMixerSnapshot>();
    public List<AudioMixerSnapshot> previousSnapshots = new List<AudioMixerSnapshot>();
    public AudioMixerSnapshot currentSnapshot;
    
    
    
    public SFXData soundsScriptable;
    public SFXData petSoundScriptable;
    
    private List<SoundEffect> playingMusics;
    private SoundEffect playingMusic;

    private AudioSource currentBGMusic;
    private string currentBGName;

    public float shortSnapshotTransitionTime = 0.1f;
    public float longSnapshotTransitionTime = 0.5f;
    
    public AudioSource sfxHolder;
    public AudioSource musicHolder;
    public AudioSource ambienceHolder;

    public AudioMixer audioMixer;

    public SFXPool pool;

    public bool isSFXMute = false;
    public bool isMusicMute = false;

    public delegate void OnSoundManagerStarted();
    
    public static event OnSoundManagerStarted OnSoundManagerStartedEvent;

    /// <summary>
    /// Keys are exposed mixer parameter names; SetDefaultVolumeValues fills in the real values.
    /// </summary>
    Dictionary<string, float> defaultVolumes = new Dictionary<string, float>
    {
         {"ambVol", 0f},
         {"musicVol", 0f},
         {"vignVol", 0f},
         {"uiVol", 0f},
         {"sfxVol", 0f}

    };

    /// <summary>
    /// A duplicate destroys only this component, not its GameObject. The first instance survives
    /// scene loads and takes its lists from soundsScriptable.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            
            soundEffects = soundsScriptable.sfxList;
            musicsAndLoopables = soundsScriptable.musicList;
        }
    }

    // Use this for initialization
    void Start () 
    {
		// Only the singleton builds the pool and the snapshot cache, and started-event subscribers
		// run after that.
		if (instance && instance == this)
        {
            pool = new SFXPool(sfxHolder);

			// Save all snapshots in a list for future use
			for (int i = 0; i < availableSnapshotsStrings.Count; i++)
            {
                // Snapshots are cached in the same order as availableSnapshotsStrings, and
                // TransitionAudioSnapshots searches only this cache.
                var snap = audioMixer.FindSnapshot(availableSnapshotsStrings[i]);
                availableSnapshots.Add(snap);
            }
        }
		if (OnSoundManagerStartedEvent != null) {
			OnSoundManagerStartedEvent ();
		}
    }

    public void SetDefaultVolumeValues()
    {
        // The keys are copied to an array because writing to a dictionary while looping over its
        // key view throws.
        foreach (var key in defaultVolumes.Keys.ToArray())
        {
            float vol = 0f;

            audioMixer.GetFloat(key, out vol);
            defaultVolumes[key] = vol;
        }
    }

    // Play buttonpush and other "one-of" SFXs
    public void PlaySoundEffect(string sfxName)
    {
        PlaySoundEffect(sfxName, 1f);
    }

    /// <summary>
    /// Nothing plays when SFX are muted or the name is unknown; an unknown name also logs an error.
    /// </summary>
    public void PlaySoundEffect(string sfxName, float pitch)
    {
        var newSFX = GetSoundEffectByName(sfxName);

        if (newSFX != null && isSFXMute == false && gameObject != null)
        {
            StartCoroutine(CreateSound(newSFX, newSFX.delay, pitch));
        }
    }

    /// <summary>
    /// The pet's current sounds are cut first. The clip is then looked up as
    /// "Pet_&lt;type&gt;_&lt;sound&gt;" in the SFXData that AssetsManager hands to the callback.
    /// </summary>
    public void PlayLocution(PetType petType, PetSounds petSound)
    {
        StopPetSounds(petType);
        AssetsManager.instance.AssignLocution((SFXData sfxData) => 
        {
            var newSFX = GetSoundEffectByName($"Pet_{petType.ToString()}_{petSound.ToString()}", sfxData);

            if (newSFX != null && isSFXMute == false)
            {
                StartCoroutine(CreateSound(newSFX, newSFX.delay, 1.0f));
            }

            return;
        });
    }

    /// <summary>
    /// Sources are stopped but stay in activeSFX and are not returned to the pool.
    /// </summary>
    public void KillSFXs ()
    {
        foreach (var item in activeSFX)
        {
            var sound = item.Value;
            if (sound)
            {
                sound.Stop();
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine, so the delay does not block. A sound stopped by StopAllSounds during
    /// its delay never starts.
    /// </summary>
    IEnumerator CreateSound(SoundEffect sound, float delay, float pitch = 1f)
    {
        yield return new WaitForSeconds(delay);

        var source = pool.Pop();

        // Insert SFX scriptable object data
        source.clip = RandomizeSFX(sound);
        source.time = 0f;

        // Pooled objects are reused, so the SoundDisabler is added only once per object.
        if (source.gameObject.GetComponent<SoundDisabler>() == null)
        {
            source.gameObject.AddComponent<SoundDisabler>();
        }
        
        source.outputAudioMixerGroup = sound.audioMixerGroup;

        // Randomization replaces both the passed pitch and the volume: pitch 0.98 to 1.01, volume
        // 0.25 to 0.35.
        if (sound.hasPitchRandomization)
        {
            source.pitch = UnityEngine.Random.Range(0.98f, 1.01f);
            source.volume = UnityEngine.Random.Range(0.25f, 0.35f);
        }
        else
        {
            source.pitch = pitch;
            source.volume = sfxHolder.volume;
        }
        
        // Loops are tracked with the music so StopLoopingFX can find them; one-shots go to
        // activeSFX for StopSFX and StopPetSounds.
        if (sound.isLoop)
        {
            activeMusicsAndLoopables[sound.name] = source;
            source.loop = true;
        }
        else
            activeSFX[sound.name] = source;
        
        source.gameObject.SetActive(true);
        source.transform.SetParent(this.gameObject.transform);
        
        SoundDisabler disable = source.gameObject.GetComponent<SoundDisabler>();
        disable.enabled = true;
        // Unity runs Start only once per component, so it is called by hand to rerun its setup on
        // a reused source.
        disable.Start();
        source.Play();
    }

    /// <summary>
    /// A looping track also becomes musicHolder, which CrossFadeMusics fades out. currentBGMusic is
    /// set either way.
    /// </summary>
    private void CreateMusic (SoundEffect music, bool randomizeStart)
    {
        var source = pool.Pop();

        source.clip = RandomizeSFX(music);

        source.outputAudioMixerGroup = music.audioMixerGroup;

        if (source.gameObject.GetComponent<SoundDisabler>() == null)
        {
            source.gameObject.AddComponent<SoundDisabler>();
        }

        if (music.isLoop)
        {
            activeMusicsAndLoopables[music.name] = source;
            musicHolder = source;
            playingMusic = music;
            source.loop = true;
        }

        currentBGMusic = source;
        
        source.gameObject.SetActive(true);
        source.transform.SetParent(this.gameObject.transform);

        StartCoroutine(AudioFadeIn(source, randomizeStart));
    }

    /// <summary>
    /// The old track is cut at once, with no fade; CrossFadeMusics is the fading path.
    /// </summary>
    public void PlayBGMusic(string musicName, bool randomizeStart = true)
    {
        StopBGMusic();

        SetBGMusic(musicName, randomizeStart);
    }


    /// <summary>
    /// The source's GameObject is destroyed instead of going back to the pool; nothing happens if
    /// it is not playing.
    /// </summary>
    public void StopBGMusic ()
    {
        if (currentBGMusic != null && currentBGMusic.isPlaying)
        {
            currentBGMusic.Stop();
            activeMusicsAndLoopables.Remove(currentBGMusic.name);
            Destroy(currentBGMusic.gameObject);
        }
    }

    private void SetBGMusic(string musicName, bool randomizeStart)
    {
        // The name is stored even when muted or not found, so UnMuteMusic can try it again.
        currentBGName = musicName;

        SoundEffect newMusic = GetMusicByName(musicName);
        if (isMusicMute == false && newMusic != null)
        {
            CreateMusic(newMusic, randomizeStart);    
        }
    }

    public void CrossFadeMusics(string newMusic, bool randomizeStart = true)
    {
        // When music is muted or the name is unknown, the current music keeps playing untouched.
        if (isMusicMute == false && musicsAndLoopables.Find(x => x.name == (newMusic)) != null)
        {
            if (musicHolder && musicHolder.isPlaying)
            {
                StartCoroutine(AudioFadeOut(musicHolder));
            }

            SetBGMusic(newMusic, randomizeStart);
        }
    }

    /// <summary>
    /// Volume rises 0.3 per second from 0 up to 0.5, which takes about 1.7 seconds. With
    /// randomizeStart, playback begins at a random point of the clip.
    /// </summary>
    private IEnumerator AudioFadeIn (AudioSource audioSource, bool randomizeStart)
    {
        if (isMusicMute == false)
        {            
            audioSource.volume = 0f;

            float time = randomizeStart ? UnityEngine.Random.Range(0.0f, audioSource.clip.length) : 0f;

            //Force playback to start from random seconds
            audioSource.time = time;

            if (audioSource != null)
            {
                while (audioSource != null && audioSource.volume < 0.5f)
                {
                    audioSource.volume += Time.deltaTime * 0.3f;
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Volume falls 0.5 per second, so from 0.5 it takes one second; then the source is destroyed.
    /// While music is muted, this does nothing.
    /// </summary>
    private IEnumerator AudioFadeOut (AudioSource audioSource)
    {
        if (isMusicMute == false)
        {
            while (audioSource.volume > 0.0f)
            {
                audioSource.volume -= Time.deltaTime * 0.5f;
                yield return null;
            }
            audioSource.Stop();
            activeMusicsAndLoopables.Remove(audioSource.name);
            Destroy(audioSource.gameObject);
        }
    }

    private AudioClip RandomizeSFX(SoundEffect sfx)
    {
        // The integer Range excludes its upper bound, so every clip from 0 to Count-1 can be
        // picked; an empty clip list makes the lookup throw.
        var index = UnityEngine.Random.Range(0, sfx.audioClip.Count);
        return sfx.audioClip[index];
    }

    private SoundEffect GetMusicByName(string musicName)
    {
        var count = musicsAndLoopables.Count;

        for (int i = 0; i < count; i++)
        {
            if (musicsAndLoopables[i].name == (musicName)) return musicsAndLoopables[i];
        }

        return null;
    }

    private SoundEffect GetSoundEffectByName(string sfxName, SFXData _data = null)
    {
        // Searches the given SFXData when one is passed, otherwise the manager's own list; the
        // first name match wins.
        var soundEffectList = (_data == null) ? soundEffects : _data.sfxList;

        var count = soundEffectList.Count;

        for (int i = 0; i < count; i++)
        {
            if (soundEffectList[i].name == (sfxName)) return soundEffectList[i];
        }
        Debug.LogError("Sound not found " + sfxName);
        return null;
    }

    public void MuteMusic()
    {
        StopBGMusic();
        isMusicMute = true;
    }

    public void UnMuteMusic()
    {
        isMusicMute = false;
        // Restarts the last requested track, from a new random point by default.
        PlayBGMusic(currentBGName);
    }

    public void MuteSFX()
    {
        isSFXMute = true;
    }

    
    public void UnMuteSFX()
    {
        isSFXMute = false;
    }

    enum MixerSnapshots
    {
        group1,
        group2,
        group3
    }

    public void TransitionAudioSnapshots(string snapshotName, float transitionTime, bool isSaving = false, string lastSnapshot = null)
    {
        // Only snapshots cached in Start can be found here.
        AudioMixerSnapshot newState = availableSnapshots.Find(x => x.name == (snapshotName));
        newState.TransitionTo(transitionTime);

        // With isSaving, the snapshot to return to is pushed: lastSnapshot if given, otherwise the
        // current one, which is "Default" if none is set. For example, at A, moving to B with
        // saving pushes A, and TransitionBackSnapshot returns to A.
        if (isSaving)
        {
            if (currentSnapshot == null)
            {
                currentSnapshot = audioMixer.FindSnapshot("Default");
            }

            if (lastSnapshot != null)
            {
                previousSnapshots.Add(audioMixer.FindSnapshot(lastSnapshot));
            }
            else
            {
                previousSnapshots.Add(currentSnapshot);
            }
        }

        currentSnapshot = newState;
    }

    /// <summary>
    /// Pops the most recently saved snapshot; with an empty stack it goes to "Default".
    /// </summary>
    public void TransitionBackSnapshot(float transitionTime)
    {
        AudioMixerSnapshot snapshot;

        if (previousSnapshots.Count > 0)
        {
            snapshot = previousSnapshots[previousSnapshots.Count - 1];
            previousSnapshots.RemoveAt(previousSnapshots.Count - 1);
        }
        else
        {
            snapshot = audioMixer.FindSnapshot("Default");
        }

        snapshot.TransitionTo(transitionTime);
        currentSnapshot = snapshot;
    }

    /// <summary>
    /// Unlike StopBGMusic, this returns the source to the pool and drops its entry.
    /// </summary>
    public void StopLoopingFX(string name)
    {
        AudioSource audio = null;
        activeMusicsAndLoopables.TryGetValue(name, out audio);
        if (audio != null)
        {
            audio.Stop();
            pool.Push(audio);
            activeMusicsAndLoopables.Remove(name);
        }
    }

    /// <summary>
    /// The source is stopped but its entry stays in activeSFX.
    /// </summary>
    public void StopSFX(string name)
    {
        AudioSource audio = null;
        activeSFX.TryGetValue(name, out audio);
        
        if (audio != null)
        {
            audio.Stop();
        }
    }

    public void StopAllSounds ()
    {
        // The keys are copied first because StopLoopingFX removes entries during the loop.
        foreach (var key in activeMusicsAndLoopables.Keys.ToArray())
        {
            StopLoopingFX(key);
        }

        // This also cancels pending delayed sounds and running fades started by this manager.
        base.StopAllCoroutines();   
    }

    public void StopPetSounds (PetType petType)
    {
        foreach (var key in activeSFX.Keys.ToArray())
        {
            // Substring match on the pet type name, which appears in locution names such as
            // "Pet_<type>_<sound>".
            if (key.Contains(petType.ToString()))
                StopSFX(key);
        }
    }

    /// <summary>
    /// A pool of AudioSources cloned from sfxHolder. Sources come back only through Push;
    /// StopLoopingFX is the only shown caller.
    /// </summary>
    public class SFXPool
    {
        private AudioSource gameObjectPrefab;
        private List<AudioSource> fxPool = new List<AudioSource>();
        private int fxBuffer = 5;

        public SFXPool(AudioSource gameObjectPrefab)
        {
            this.gameObjectPrefab = gameObjectPrefab;
        }

        /// <summary>
        /// Reuses the oldest pooled source. When the pool is empty, it makes five spare inactive
        /// clones plus one to return, so the first call creates six objects and the next five calls
        /// reuse them.
        /// </summary>
        public AudioSource Pop(bool isActive = false)
        {
            AudioSource source;

            if (fxPool.Count > 0)
            {
                source = fxPool[0];
                source.loop = false;
                fxPool.RemoveAt(0);
                source.gameObject.SetActive(isActive);
                return source;
            }

            for (int i = 0; i < fxBuffer; i++)
            {
                var extra = UnityEngine.Object.Instantiate(gameObjectPrefab, SoundManager.instance.gameObject.transform);
                extra.gameObject.SetActive(false);
                fxPool.Add(extra);
            }

            source = UnityEngine.Object.Instantiate(gameObjectPrefab, SoundManager.instance.gameObject.transform);
            source.gameObject.SetActive(isActive);
            return source;
        }

        /// <summary>
        /// loop is reset and the object turned off by default, so a reused source starts as a plain
        /// one-shot.
        /// </summary>
        public void Push(AudioSource go, bool isActive = false)
        {
            go.loop = false;
            go.gameObject.SetActive(isActive);
            fxPool.Add(go);
        }
    }
}
