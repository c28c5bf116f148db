// Stand-in for FMOD Studio (FMOD.Studio, FMODUnity): no audio engine here. An event instance made from an event path
// prints "♪ path" when it starts and stops when told; the music emitter prints when its music starts or stops.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    // A handle, as in FMOD: copies of it control the same sound.
    public struct EventInstance
    {
        sealed class Sound { internal string path; internal bool playing; }
        readonly Sound sound;

        internal EventInstance(string path) { sound = new Sound { path = path }; }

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
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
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
