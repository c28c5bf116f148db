// Stand-in for FMOD Studio (FMOD.Studio, FMODUnity): no audio engine here. An event instance made from an event path
// prints "♪ path" when it starts and stops when told; after release() FMOD frees it once it is stopped (the stand-in
// counts the instances not yet released). The music emitter prints when its music starts or stops.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    // A handle, as in FMOD: copies of it control the same sound.
    public struct EventInstance
    {
        sealed class Sound { internal string path; internal bool playing, released; }
        readonly Sound sound;

        internal EventInstance(string path) { sound = new Sound { path = path }; FMODUnity.RuntimeManager.UnreleasedInstances++; }

        public void start()
        {
            if (sound == null) return;
            sound.playing = true;
            Debug.Log("♪ " + sound.path);
        }

        public void stop(STOP_MODE mode)
        {
            if (sound != null) sound.playing = false;
        }

        // Marks the instance to be freed once it is stopped; the handle still stops it until then.
        public void release()
        {
            if (sound == null || sound.released) return;
            sound.released = true;
            FMODUnity.RuntimeManager.UnreleasedInstances--;
        }

        public void getPlaybackState(out PLAYBACK_STATE state)
        {
            state = sound != null && sound.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
        }
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        // The stand-in's own, for tests: instances created and not yet released, which FMOD would never free.
        public static int UnreleasedInstances { get; internal set; }

        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) { Debug.LogError("FMOD: event not found: \"" + path + "\""); return default; }
            return new EventInstance(path);
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event;

        public void Play() => Debug.Log("♪ music starts: " + Event);
        public void Stop() => Debug.Log("♪ music stops: " + Event);
    }
}
