// Stand-in for the Spine runtime (Spine, Spine.Unity, Spine.Unity.Examples): no skeleton art here. A SkeletonDataAsset
// lists each animation's length and its timeline events; AnimationState plays track 0 on the frame loop
// (EngineHost.AfterCoroutines, scaled time times the component's timeScale) and fires Start, Event, Complete and End
// as Spine does: events and callbacks are queued and dispatched in order, and when an entry is replaced its End comes
// after the new entry is current. Stand-in only: SkeletonDataAsset.AddAnimation, the SkeletonPlayer base class.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; }
        public float Time { get; }
        public EventData Data { get; }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; }
    }

    public class Skeleton
    {
        public float R = 1, G = 1, B = 1, A = 1;
        public void SetColor(Color color) { R = color.r; G = color.g; B = color.b; A = color.a; }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool applied;
        internal TrackEntry(Animation animation, bool loop, float delay) { Animation = animation; Loop = loop; Delay = delay; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        // For a queued entry: the previous entry's track time at which this one starts; on an empty track: a wait.
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public override string ToString() => Animation.Name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        readonly Func<string, Animation> find;
        readonly List<Action> queue = new List<Action>();
        TrackEntry current;
        bool draining;

        internal AnimationState(Func<string, Animation> find) { this.find = find; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex == 0 ? current : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(Find(trackIndex, animationName), loop, 0);
            SetCurrent(entry);
            Drain();
            return entry;
        }

        // delay > 0: starts when the previous entry's track time reaches it; delay <= 0: at the previous entry's end
        // (its next loop end when looping) plus delay.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var animation = Find(trackIndex, animationName);
            if (current == null) return SetFirst(new TrackEntry(animation, loop, Math.Max(delay, 0)));
            var last = current;
            while (last.next != null) last = last.next;
            if (delay <= 0)
            {
                float duration = last.Animation.Duration;
                delay += last.Loop && duration > 0 ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
            }
            return last.next = new TrackEntry(animation, loop, delay);
        }

        public void ClearTrack(int trackIndex)
        {
            var old = current;
            if (trackIndex != 0 || old == null) return;
            current = null;
            queue.Add(() => End?.Invoke(old));
            Drain();
        }

        TrackEntry SetFirst(TrackEntry entry) { SetCurrent(entry); Drain(); return entry; }

        Animation Find(int trackIndex, string name)
        {
            if (trackIndex != 0) throw new NotSupportedException("The Spine stand-in plays track 0 only");
            var animation = find(name);
            if (animation != null) return animation;
            Debug.LogError("Spine: animation not found: " + name);
            return new Animation(name, 0);
        }

        void SetCurrent(TrackEntry entry)
        {
            var old = current;
            current = entry;
            queue.Add(() => Start?.Invoke(entry));
            if (old != null) queue.Add(() => End?.Invoke(old));
        }

        void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                    try { queue[i](); }
                    catch (Exception e) { Debug.LogException(e); }
            }
            finally { queue.Clear(); draining = false; }
        }

        internal void Update(float delta)
        {
            var entry = current;
            for (int guard = 0; entry != null && delta >= 0 && guard < 100; guard++)
            {
                if (entry.Delay > 0)
                {
                    entry.Delay -= delta;
                    if (entry.Delay > 0) break;
                    delta = -entry.Delay;
                    entry.Delay = 0;
                }
                float from = entry.TrackTime, to = from + delta;
                entry.TrackTime = to;
                QueueTimeline(entry, from, to, !entry.applied);
                entry.applied = true;
                var next = entry.next;
                if (next == null || to < next.Delay) break;
                delta = to - next.Delay;
                next.Delay = 0;
                SetCurrent(next);
                entry = next;
            }
            Drain();
        }

        // Events whose time falls in (from, to] ([from, to] on the entry's first update), each loop's Complete after
        // that loop's events; a looping entry's events repeat every loop.
        void QueueTimeline(TrackEntry entry, float from, float to, bool first)
        {
            var animation = entry.Animation;
            float duration = animation.Duration;
            if (duration <= 0)
            {
                if (first) foreach (var e in animation.events) queue.Add(() => Event?.Invoke(entry, e));
                if (first || entry.Loop) queue.Add(() => Complete?.Invoke(entry));
                return;
            }
            int k0 = entry.Loop ? (int)(from / duration) : 0;
            int k1 = entry.Loop ? Math.Min((int)(to / duration), k0 + 1000) : 0;
            for (int k = k0; k <= k1; k++)
            {
                foreach (var e in animation.events)
                {
                    float at = k * duration + e.Time;
                    if ((at > from || first && at >= from) && at <= to) queue.Add(() => Event?.Invoke(entry, e));
                }
                float end = (k + 1) * duration;
                if ((end > from || first) && end <= to) queue.Add(() => Complete?.Invoke(entry));
            }
        }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute { }

    public class SkeletonDataAsset : ScriptableObject
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        // Stand-in only: an animation's length and its timeline events (name, time), as exported from Spine's editor.
        public void AddAnimation(string name, float duration, params (string name, float time)[] events)
        {
            var animation = new Animation(name, duration);
            foreach (var (eventName, time) in events.OrderBy(e => e.time))
                animation.events.Add(new Event(time, new EventData(eventName)));
            animations[name] = animation;
        }

        internal Animation FindAnimation(string name) =>
            name != null && animations.TryGetValue(name, out var animation) ? animation : null;
    }

    // Stand-in only: what SkeletonAnimation and SkeletonGraphic share. Initialized in Awake (plays the starting
    // animation), then its track advances each frame while the component is alive, active and enabled.
    public abstract class SkeletonPlayer : MonoBehaviour
    {
        static readonly List<SkeletonPlayer> initializedPlayers = new List<SkeletonPlayer>();
        static bool subscribed;
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop;
        public float timeScale = 1;
        [SerializeField] protected string _animationName;
        AnimationState animationState;
        Skeleton skeletonColor;
        bool initialized;

        public AnimationState state => animationState ??= new AnimationState(n => skeletonDataAsset ? skeletonDataAsset.FindAnimation(n) : null);
        public AnimationState AnimationState => state;
        public Skeleton skeleton => skeletonColor ??= new Skeleton();

        // Setting plays the animation on track 0 with `loop`, unless that name already plays with that loop.
        public string AnimationName
        {
            get { var entry = state.GetCurrent(0); return entry != null ? entry.Animation.Name : initialized ? null : _animationName; }
            set
            {
                var entry = state.GetCurrent(0);
                if (initialized && entry != null && entry.Animation.Name == value && entry.Loop == loop) return;
                _animationName = value;
                if (!initialized) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        protected void Initialize()
        {
            if (initialized) return;
            initialized = true;
            initializedPlayers.Add(this);
            if (!subscribed) { subscribed = true; EngineHost.AfterCoroutines += Advance; }
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        static void Advance(float deltaTime)
        {
            initializedPlayers.RemoveAll(p => p == null);
            foreach (var p in initializedPlayers.ToArray())
                if (p != null && p.enabled && p.gameObject.activeInHierarchy) p.state.Update(deltaTime * p.timeScale);
        }
    }

    public class SkeletonAnimation : SkeletonPlayer
    {
        void Awake() => Initialize();
    }

    public class SkeletonGraphic : SkeletonPlayer
    {
        public string startingAnimation;
        public bool startingLoop;

        void Awake()
        {
            if (!string.IsNullOrEmpty(startingAnimation)) { _animationName = startingAnimation; loop = startingLoop; }
            Initialize();
        }
    }
}

namespace Spine.Unity.Examples
{
    // The game imports this namespace but uses none of its example components.
    internal static class ExampleComponents { }
}
