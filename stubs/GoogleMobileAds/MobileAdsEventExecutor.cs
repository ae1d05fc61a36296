// Stand-in for the Google Mobile Ads Unity plugin's GoogleMobileAds.Common.MobileAdsEventExecutor: runs the SDK's callbacks on a later frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal sealed class MobileAdsEventExecutor : MonoBehaviour
    {
        private static MobileAdsEventExecutor instance;
        private static readonly Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();

        // Runs the action in the Update of a frame after the current one.
        public static void ExecuteInUpdate(Action action)
        {
            if (instance == null)
            {
                queue.Clear();
                GameObject go = new GameObject("MobileAdsMainThreadExecuter");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MobileAdsEventExecutor>();
            }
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
