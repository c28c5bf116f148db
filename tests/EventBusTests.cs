/*
 * Checks the event bus end to end. Listeners registered per event type receive each posted
 * notification with its sender and parameter. A listener destroyed before a post receives nothing.
 * Once an event type is removed, later posts of it reach no one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EventBusTests
{
    class Recorder : MonoBehaviour, IListener
    {
        /// <summary>
        /// Each delivered notification appends one tuple, so the list's length is the number of
        /// deliveries this listener got.
        /// </summary>
        public readonly List<(EVENT_TYPE, Component, Object)> got = new List<(EVENT_TYPE, Component, Object)>();
        public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null) => got.Add((eventType, sender, param));
    }

    [Fact]
    public void PostedEventsReachLiveListenersAndDeadOnesAreDropped()
    {
        EngineHost.Reset();
        var bus = new GameObject("EventManager").AddComponent<EventManager>();
        var live = new GameObject("live").AddComponent<Recorder>();
        var dead = new GameObject("dead").AddComponent<Recorder>();
        bus.AddListener(EVENT_TYPE.ROUND_END, live);
        bus.AddListener(EVENT_TYPE.ROUND_END, dead);
        bus.AddListener(EVENT_TYPE.VICTORY, dead);
        Object.DestroyImmediate(dead.gameObject);

        var param = new PassInt(3);
        bus.PostNotification(EVENT_TYPE.ROUND_END, bus, param);
        Assert.Equal((EVENT_TYPE.ROUND_END, (Component)bus, (Object)param), Assert.Single(live.got));
        Assert.Empty(dead.got);

        bus.RemoveRendundancies();
        bus.AddListener(EVENT_TYPE.VICTORY, live);
        bus.PostNotification(EVENT_TYPE.VICTORY, bus);
        // This is one ROUND_END entry plus this VICTORY one. The destroyed recorder was also
        // registered for VICTORY, but it must add nothing.
        Assert.Equal(2, live.got.Count);

        bus.RemoveEvent(EVENT_TYPE.ROUND_END);
        bus.PostNotification(EVENT_TYPE.ROUND_END, bus);
        // The count stays at 2 because the removed ROUND_END no longer reaches the listener that
        // still holds it.
        Assert.Equal(2, live.got.Count);
    }
}
