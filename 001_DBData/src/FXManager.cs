/*
 * Sets up and plays particle effects described by a serialized list of FX entries. Each entry is
 * named for lookup and is backed either by a prefab or by an object already in the scene. After a
 * short delay in Start, SetupAllFX instantiates persistent prefab effects or adopts scene ones,
 * parents them, hides them and gathers their ParticleSystems into the entry. PlayFX and PlayFXOnce
 * look entries up by name, and FX.Play activates and plays the gathered systems. For persistent
 * entries, FX.Play then polls on the MVCApplication instance until the systems stop, and hides
 * them again. UI managers scale effects from the lossy scale of the object tagged Finish, which
 * has to be read before setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FXManager : MonoBehaviour
{
    /// <summary>
    /// When true, effects are scaled by canvasScale times 10, and setup waits 0.4 seconds instead
    /// of 0.2.
    /// </summary>
    public bool isUI;
    /// <summary>
    /// When true, effects always stay parented under this object, and each entry's fxContainer is
    /// ignored.
    /// </summary>
    public bool isHUD;
    public bool playOnce;

    public FX[] fxList;    
    /// <summary>
    /// Only set in wait, and only when isUI is true.
    /// </summary>
    Vector3 canvasScale;

    /// <summary>
    /// Setup is deferred with Invoke by name, so the method name wait must stay in sync with the
    /// string.
    /// </summary>
    void Start()
    {
        if (!isUI)
        {
            Invoke("wait", 0.2f);
        }
        else if (isUI)
        {
            Invoke("wait", 0.4f);
        }
    }
    /// <summary>
    /// Reads the canvas scale before SetupAllFX because InstantiateFX uses it for UI effects. The
    /// scene must contain an object tagged Finish that has a RectTransform.
    /// </summary>
    void wait()
    {
        if (isUI)
        {
            canvasScale = GameObject.FindGameObjectWithTag("Finish").GetComponent<RectTransform>().lossyScale;
        }
        SetupAllFX();
    }
    /// <summary>
    /// Play-once prefab entries are skipped here because PlayFXOnce creates a fresh instance on
    /// each call. An entry with a prefab and no play-once flag is instantiated even if
    /// particleOnScene is also set.
    /// </summary>
    public void SetupAllFX()
    {
        for (int i = 0; i < fxList.Length; i++)
        {
            if (fxList[i].HasToInstantiate())
            {
                InstantiateFX(fxList[i]);
            }
            else if (fxList[i].particleOnScene)
            {
                SetFxOnScene(fxList[i]);
            }
        }
    }
    void InstantiateFX(FX fxToInstantiate)
    {
        // Instantiated under this transform with worldPositionStays false, then moved to its final
        // parent below.
        GameObject fxObj = Instantiate(fxToInstantiate.particleObjPrefab, transform, false);
        fxToInstantiate.parent = fxObj;

        // HUD effects, and effects without an fxContainer, stay under this object. Otherwise they are
        // reparented under the child of fxContainer named fxParent.
        fxObj.transform.SetParent(isHUD || !fxToInstantiate.fxContainer ? gameObject.transform : fxToInstantiate.fxContainer.transform.Find(fxToInstantiate.fxParent));
        // Starts hidden; FX.Play activates it when the effect is played.
        fxObj.Deactivate();

        if (!isUI)
        {
        }
        else if (isUI)
        {
            // Example: a canvas lossy scale of (0.01, 0.01, 0.01) gives a local scale of (0.1,
            // 0.1, 0.1), and the effect is centred on its parent.
            fxObj.transform.localScale = canvasScale * 10;
            fxObj.transform.localPosition = Vector3.zero;
        }

        fxToInstantiate.particleReference = fxObj;
        // The entry only plays what is gathered here, so particleReference must be assigned first.
        fxToInstantiate.FillFXParticleSystemList();
    }
    /// <summary>
    /// Scene effects reuse the existing object as both parent and particle reference and stay
    /// hidden until played. Their particle list is filled later, by PlayFXOnScene.
    /// </summary>
    void SetFxOnScene(FX fx)
    {
        fx.parent = fx.particleOnScene;
        fx.particleReference = fx.particleOnScene;

        fx.particleOnScene.Deactivate();
    }

    /// <summary>
    /// Creates a new instance of the entry's prefab on every call and repoints the entry at it, so
    /// afterwards the entry controls only the newest instance. A destroyTimer of -1 or less keeps
    /// the instance alive; the default destroys it 3 seconds after the call. The position is set in
    /// world space after parenting.
    /// </summary>
    public void PlayFXOnce(string fxName, Vector3 position, float destroyTimer = 3f, Transform parent = null)
    {
        FX fx = this.GetFXByName(fxName);
        GameObject fxObj = Instantiate(fx.particleObjPrefab);
        fx.parent = fxObj;
        fx.particleReference = fxObj;

        if (parent != null)
        {
            fxObj.transform.SetParent(parent);
        }
        else
        {
            fxObj.transform.SetParent(isHUD || !fx.fxContainer ? gameObject.transform : fx.fxContainer.transform.Find(fx.fxParent));
        }

        if (destroyTimer > -1)
        {
            Destroy(fxObj, destroyTimer);
        }

        if (!isUI)
        {
            fxObj.transform.localScale = Vector3.one;
            fxObj.transform.position = position;
        }
        else if (isUI)
        {
            fxObj.transform.localScale = canvasScale * 10;
            fxObj.transform.position = position;
        }

        // Cleared first so the list holds only the new instance's systems, not those of earlier
        // and possibly destroyed instances.
        fx.fxParticleSystems.Clear();
        fx.FillFXParticleSystemList();

        this.PlayFX(fxName);
    }
    /// <summary>
    /// Entries with a prefab assigned play their gathered systems directly. All other entries are
    /// treated as scene effects, and their list is gathered just before they play.
    /// </summary>
    public void PlayFX(string fxName)
    {
        FX fx = GetFXByName(fxName);
        if (fx.IsInstatiatedFX())
        {
            PlayAllParticles(fx);
        }
        else
        {
            PlayFXOnScene(fxName);
        }
    }
    public void PlayFXOnScene(string fxName)
    {
        FX fx = GetFXByName(fxName);
        fx.parent = fx.particleOnScene;
        fx.particleReference = fx.particleOnScene;

        fx.FillFXParticleSystemList();
        PlayAllParticles(fx);
    }
    void PlayAllParticles(FX particleSystem)
    {
        particleSystem.Play();
    }
    /// <summary>
    /// Clears only the ParticleSystem on the reference object itself, not those on its children.
    /// </summary>
    public void KillParentParticles(FX particleSystem)
    {
        ParticleSystem system = particleSystem.particleReference.GetComponent<ParticleSystem>();
        KillAllParticles(system);
    }
    /// <summary>
    /// Copies the live particles into a buffer sized to maxParticles and stops emission. It then
    /// zeroes each particle's remaining lifetime and writes them back, so they vanish on the next
    /// simulation step instead of fading out.
    /// </summary>
    void KillAllParticles(ParticleSystem particleSystem)
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];

        int numParticlesAlive = particleSystem.GetParticles(particles);

        particleSystem.Stop();

        //// Changes the lifetime of each one
        for (int i = 0; i < numParticlesAlive; i++)
        {
            particles[i].remainingLifetime = 0.0f;
        }

        particleSystem.SetParticles(particles, numParticlesAlive);
    }

    /// <summary>
    /// Stops every ParticleSystem on the object and its children; particles already emitted live on
    /// until their lifetime ends.
    /// </summary>
    public void StopAllParticles(GameObject particleSystem)
    {
        int childCounter = 0;

        ParticleSystem[] childrenPS = particleSystem.GetComponentsInChildren<ParticleSystem>();
        if (childrenPS == null)
        {
            return;
        }
        childCounter = childrenPS.Length;
        if (childCounter > 0)
        {
            for (int i = 0; i < childCounter; i++)
            {
                childrenPS[i].Stop();
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first entry whose name matches exactly, or null when none
    /// does.
    /// </summary>
    public FX GetFXByName(string fxName)
    {
        for (int i = 0; i < fxList.Length; i++)
        {
            if (fxList[i].fxName == fxName)
            {
                return fxList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Performs the same lookup as GetFXByName and does not filter on isPlayOnce.
    /// </summary>
    public FX GetPlayOnceFXByName(string fxName)
    {
        for (int i = 0; i < fxList.Length; i++)
        {
            if (fxList[i].fxName == fxName)
            {
                return fxList[i];
            }
        }
        return null;
    }
}

/// <summary>
/// One effect entry, edited in the inspector. FXManager fills particleReference, parent and
/// fxParticleSystems at run time.
/// </summary>
[System.Serializable]
public class FX
{
    [Header("Name used for script calls")]
    public string fxName;
    [Header("GameObject used for search parent object. Leave empty if not.")]
    public GameObject fxContainer;
    [Header("GameObject used for FX anchor point, to be set as parent. Leave empty if not.")]
    public string fxParent;

    [SerializeField]
    [Header("Use this if the particle needs to be instantiated. Leave empty if not.")]
    public GameObject particleObjPrefab;

    [HideInInspector]
    public GameObject particleReference;

    [Header("Use this if the particle is already on scene. Leave empty if not.")]
    public GameObject particleOnScene;

    [Header("Use this to play particle once, and then destroy. Must populate particleObjPrefab.")]
    public bool isPlayOnce;

    [Header("Use this to avoid playing all particles inside object.")]
    public bool isAvoidingPlay;

    [Header("Check this if particle need to be scaled by the UI Canvas.")]
    public bool isUI;

    /// <summary>
    /// FillFXParticleSystemList appends to this list, and only FXManager.PlayFXOnce clears it.
    /// </summary>
    public List<ParticleSystem> fxParticleSystems;
    public GameObject parent;
    public float maxParticleDuration;

    /// <summary>
    /// Adds the reference's own ParticleSystem, if it has one, followed by every ParticleSystem
    /// that GetComponentsInChildren returns.
    /// </summary>
    public void FillFXParticleSystemList()
    {
        int childCounter = 0;
        if (this == null || particleReference == null)
        {
            Debug.LogWarning("Particle reference not found");
            return;
        }
        if (particleReference.GetComponent<ParticleSystem>())
        {
            fxParticleSystems.Add(particleReference.GetComponent<ParticleSystem>());
        }
        ParticleSystem[] childrenPS = this.particleReference.GetComponentsInChildren<ParticleSystem>();
        if (childrenPS == null)
        {
            return;
        }
        childCounter = childrenPS.Length;
        if (childCounter > 0)
        {
            for (int i = 0; i < childCounter; i++)
            {
                fxParticleSystems.Add(childrenPS[i]);
            }
        }
    }

    /// <summary>
    /// FX is a plain serializable class that cannot run coroutines, so the disable check runs on
    /// MVCApplication.instance. Each system's direct parent is activated too, so a system nested
    /// under an inactive object can still play. Play-once entries never get the check and are left
    /// to PlayFXOnce's destroy timer.
    /// </summary>
    public void Play()
    {
        if (!isAvoidingPlay)
        {
            int size = fxParticleSystems.Count;
            if (size > 0)
            {
                parent.gameObject.SetActive(true);
                for (int i = 0; i < size; ++i)
                {
                    if (fxParticleSystems[i].transform.parent)
                    {
                        fxParticleSystems[i].transform.parent.gameObject.SetActive(true);
                    }
                    fxParticleSystems[i].Play();
                }
                if (particleOnScene || HasToInstantiate())
                {
                    if (!isPlayOnce)
                    {
						MVCApplication.instance.StartCoroutine(CheckForDisable());
                    }
                }
            }
        }
        else
        {
            // With isAvoidingPlay set, no system is started here. Only the parent is activated,
            // and the disable check starts 2 seconds later.
            parent.gameObject.SetActive(true);
            if (particleOnScene || HasToInstantiate())
            {
                if (!isPlayOnce)
                {
                    MVCApplication.instance.ExecuteDelayed(() =>
                    {
                        MVCApplication.instance.StartCoroutine(CheckForDisable());
                    }, 2f);
                }
            }
        }
    }

    /// <summary>
    /// Polls every 1.5 seconds. Once no gathered system reports playing, it hides the parent and
    /// then the reference; for both scene and instantiated effects these are the same object.
    /// </summary>
    IEnumerator CheckForDisable()
    {
        while (IsPlaying())
        {
            yield return new WaitForSeconds(1.5f);
        }
        parent.gameObject.Deactivate();
        if (particleReference.gameObject)
        {
            particleReference.gameObject.Deactivate();
        }
    }

    /// <summary>
    /// Destroyed systems count as not playing, so destroyed effects end the polling.
    /// </summary>
    bool IsPlaying()
    {
        for (int i = 0; i < fxParticleSystems.Count; i++)
        {
            if (fxParticleSystems[i] && fxParticleSystems[i].isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for prefab entries that are created once at setup and then reused.
    /// </summary>
    public bool HasToInstantiate()
    {
        return IsInstatiatedFX() && !isPlayOnce;
    }
    public bool IsInstatiatedFX()
    {
        // Relies on Unity's implicit bool conversion: true when a prefab is assigned and not
        // destroyed.
        return particleObjPrefab;
    }
}
