/*
 * Plays FMOD sound effects and background music from one scene-persistent object. Each effect
 * method follows one pattern. Unless effMuted is set, a play call rolls 1 to 10 against ratio,
 * creates an instance of an event path, starts and releases it, and records it in started under
 * that path. A stop call looks that path up and stops the recorded instance immediately. The named
 * methods differ only in which path field they use, while CommonOneShot takes the path as an
 * argument. Background music comes from the StudioEventEmitter on this object and follows bgmMuted
 * once, in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Persistent sound singleton. An effect call that passes a 1–10 roll creates a new FMOD event
/// instance, starts it and releases it; a call with stop set stops the one last started for that event.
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
        // Assignments through Instance are discarded, so only Awake sets the shared instance.
        set { }
    }

    /// <summary>
    /// Each EventRef string is an FMOD event path chosen in the inspector and passed to
    /// RuntimeManager.CreateInstance by its matching method.
    /// </summary>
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
    /// <summary>
    /// Keyed by event path and holding the instance last started for it. A new play of the same
    /// path replaces the entry, so a stop reaches only the newest one.
    /// </summary>
    Dictionary<string, EventInstance> started = new Dictionary<string, EventInstance>();
    /// <summary>
    /// Read only in Start. Changing it later neither starts nor stops the music.
    /// </summary>
    public bool bgmMuted;
    /// <summary>
    /// Checked on every effect call. While it is true, both playing and stopping do nothing.
    /// </summary>
    public bool effMuted;

    /// <summary>
    /// Taken from this object in Start, replacing any value set in the inspector.
    /// </summary>
    public StudioEventEmitter bgm;

    /// <summary>
    /// The first instance survives scene loads. A later duplicate removes its whole GameObject.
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
            // Because the duplicate is destroyed at once in Awake, its Start never runs.
            DestroyImmediate(gameObject);
        }
    }

    private void Start()
    {
        bgm = gameObject.GetComponent<StudioEventEmitter>();
        // Play or Stop runs once here, so bgm must already be on this GameObject.
        if (bgmMuted == false)
            bgm.Play();
        else
            bgm.Stop();
    }

    /// <summary>
    /// Plays or stops a path given by the caller under the same rules as the named methods, and
    /// shares the started entries with them.
    /// </summary>
    public void CommonOneShot(string eventName,bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            // playerState holds the instance last started, or the one a stop call halts; a roll
            // that skips starting creates none.
            if (stop == false)
            {
                // Random.Range(1, 11) returns 1 to 10, so ratio counts chances in ten. Ratio 10
                // always plays, 3 plays only on rolls 1 to 3, and 0 or less never plays.
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(eventName);
                playerState.start();
                // Release lets FMOD free the instance once it stops. The handle is still kept here
                // so a stop call can reach the sound while it plays.
                playerState.release();
                started[eventName] = playerState;
            }
            else if (started.TryGetValue(eventName, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same logic for the blade path. A stop before any blade play finds no entry and does nothing.
    /// </summary>
    public void BladeFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(blade);
                playerState.start();
                playerState.release();
                started[blade] = playerState;
            }
            else if (started.TryGetValue(blade, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }


    /// <summary>
    /// Same pattern, using blade_Wave.
    /// </summary>
    public void BladeWaveFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(blade_Wave);
                playerState.start();
                playerState.release();
                started[blade_Wave] = playerState;
            }
            else if (started.TryGetValue(blade_Wave, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using cloth.
    /// </summary>
    public void ClothFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(cloth);
                playerState.start();
                playerState.release();
                started[cloth] = playerState;
            }
            else if (started.TryGetValue(cloth, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using dam.
    /// </summary>
    public void DamFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(dam);
                playerState.start();
                playerState.release();
                started[dam] = playerState;
            }
            else if (started.TryGetValue(dam, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using hit.
    /// </summary>
    public void HitFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(hit);
                playerState.start();
                playerState.release();
                started[hit] = playerState;
            }
            else if (started.TryGetValue(hit, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using scratch.
    /// </summary>
    public void ScratchFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(scratch);
                playerState.start();
                playerState.release();
                started[scratch] = playerState;
            }
            else if (started.TryGetValue(scratch, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using step.
    /// </summary>
    public void StepFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(step);
                playerState.start();
                playerState.release();
                started[step] = playerState;
            }
            else if (started.TryGetValue(step, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using wood_Wave.
    /// </summary>
    public void WoodWaveFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(wood_Wave);
                playerState.start();
                playerState.release();
                started[wood_Wave] = playerState;
            }
            else if (started.TryGetValue(wood_Wave, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Same pattern, using dead.
    /// </summary>
    public void DeadFmod(bool stop=false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(dead);
                playerState.start();
                playerState.release();
                started[dead] = playerState;
            }
            else if (started.TryGetValue(dead, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
    /// <summary>
    /// Uses eUnique. Because started is keyed by path, a CommonOneShot play of the same path can
    /// also be stopped here.
    /// </summary>
    public void UniqueFmod(bool stop = false,int ratio=10)
    {
        if (effMuted == false)
        {
            if (stop == false)
            {
                if (UnityEngine.Random.Range(1, 11) > ratio)
                {
                    return;
                }
                playerState = RuntimeManager.CreateInstance(eUnique);
                playerState.start();
                playerState.release();
                started[eUnique] = playerState;
            }
            else if (started.TryGetValue(eUnique, out playerState))
                playerState.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
