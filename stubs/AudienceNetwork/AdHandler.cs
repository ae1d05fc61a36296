// Stand-in for Facebook Audience Network's AdHandler: the MonoBehaviour that Register(gameObject) adds; it runs the ad's callbacks in a later frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    internal sealed class AdHandler : MonoBehaviour
    {
        private readonly Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();

        internal void ExecuteOnMainThread(Action action)
        {
            queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            int frame = Time.frameCount;
            while (queue.Count > 0 && queue.Peek().Key < frame)
            {
                queue.Dequeue().Value();
            }
        }
    }
}
