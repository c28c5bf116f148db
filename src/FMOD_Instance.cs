using UnityEngine;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Persistent sound singleton. Every effect call creates a new FMOD event instance and, depending
/// on a 1–10 roll, starts it.
/// </summary>
public class FMOD_Instance : MonoBehaviour
{
    static FMOD_Instance instance;
    public static FMOD_Instance Instance
    {
        get
        {
            return instance;
        }
        set { }
    }

    [EventRef]
    public string blade;
    [EventRef]
    public string blade_Wave;
    [EventRef]
    public string cloth;
    [EventRef]
    public string dam;
    [EventRef]
    public string hit;
    [EventRef]
    public string scratch;
    [EventRef]
    public string step;
    [EventRef]
    public string wood_Wave;
    [EventRef]
    public string dead;
    [EventRef]
    public string eUnique;
    public EventInstance playerState;
    public bool bgmMuted;
    public bool effMuted;

    public StudioEventEmitter bgm;

    /// <summary>
    /// The first instance survives scene loads. A later duplicate removes only this component, so
    /// its GameObject stays.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Needs a StudioEventEmitter on this object. bgmMuted is read only here, so changing it later
    /// does not start or stop the music.
    /// </summary>
    private void Start()
    {
        bgm = gameObject.GetComponent<StudioEventEmitter>();
        if (bgmMuted == false)
            bgm.Play();
        else
            bgm.Stop();
    }

    /// <summary>
    /// effMuted is checked on every call, so muting takes effect from the next sound on.
    /// </summary>
    public void CommonOneShot(string eventName,bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            // playerState always ends up holding the last instance created, even when the roll
            // below skips starting it.
            playerState = RuntimeManager.CreateInstance(eventName);
            if (stop == false)
            {
                // The integer Random.Range excludes its max, so the roll is 1–10. ratio 10 always
                // plays, 7 plays about 70% of calls, and 0 or less never plays.
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same flow as CommonOneShot, fixed to the blade event. Every *Fmod method below differs only
    /// in which event field it uses.
    /// </summary>
    public void BladeFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(blade);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }


    public void BladeWaveFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(blade_Wave);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void ClothFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(cloth);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void DamFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(dam);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void HitFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(hit);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void ScratchFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(scratch);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void StepFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(step);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void WoodWaveFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(wood_Wave);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    public void DeadFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(dead);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
    public void UniqueFmod(bool stop = false,int ratio=10)
    {
        if (effMuted == false)
        {
            playerState = RuntimeManager.CreateInstance(eUnique);
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState.start();
            }
            else
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
