// Stand-in for Fungus (Fungus): no dialogue engine here. A flowchart prints each message it is sent and runs the
// blocks that a view registered for that message (a block that runs over time starts its coroutine on the
// flowchart, which StopAllBlocks stops); it keeps its boolean variables. Stand-in only: Flowchart.RegisterBlock,
// Flowchart.GetBooleanVariable reads what SetBooleanVariable stored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, List<Action>> blocks = new Dictionary<string, List<Action>>();
        readonly Dictionary<string, bool> booleans = new Dictionary<string, bool>();

        // Stand-in only: a block whose "message received" handler listens for `message`.
        public void RegisterBlock(string message, Action block)
        {
            if (!blocks.TryGetValue(message, out var list)) blocks[message] = list = new List<Action>();
            list.Add(block);
        }

        public void SendFungusMessage(string messageName)
        {
            Debug.Log("[Fungus] " + messageName);
            if (blocks.TryGetValue(messageName, out var list))
                foreach (var block in list.ToArray()) block();
        }

        public void StopAllBlocks() => StopAllCoroutines();

        public void SetBooleanVariable(string key, bool value) => booleans[key] = value;

        public bool GetBooleanVariable(string key) => booleans.TryGetValue(key, out var value) && value;
    }

    public class Character : MonoBehaviour
    {
        [SerializeField] protected string nameText;
        public string NameText { get => nameText; set => nameText = value; }
    }
}
