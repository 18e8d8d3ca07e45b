/*
 * Holds outgoing analytics messages in a lazily created singleton queue. Callers append with Add,
 * and a StatSender coroutine periodically calls Send, which serializes a batch from the front and
 * passes it to the server. Send removes the batch before the server answers, so messages added in
 * the meantime stay behind it, and a failure restores the batch in its original place. The
 * interval and batch-size properties clamp their input and also copy it to the registered
 * StatSender.
 */
using System;
using System.Collections.Generic;
using ServerInteraction.Utility;
using UnityEngine;

namespace Statistics.Utility
{
    internal class StatManager
    {
        public const string SECRET = "YOUR_STAT_SECRET";

        private static StatManager instance;

        public StatSender Sender;

        internal List<StatMessage> messages = new List<StatMessage>();

        /// <summary>
        /// Seeds a new Random with the current Unix time in seconds, so reads within the same
        /// second return the same number.
        /// </summary>
        public static string SessionNumber
        {
            get
            {
                var curTime = ServerInteraction.Utility.Utility.GetCurrentUnixTimestampSeconds();
                var random = new System.Random((int) curTime);
                return Math.Abs(random.Next() + random.Next()).ToString();
            }
        }

        private int sendIntervalInMilliseconds = 1000;
        private int sendMaxMessageCount = 1000;

        /// <summary>
        /// An empty queue returns without calling the handler. Otherwise the oldest messages, up to
        /// sendMaxMessageCount, are serialized and handed to SendAnalytics, then removed from the
        /// queue; a failed send puts them back at its front.
        /// </summary>
        public void Send(Action<bool> onSendAnalyticsHandler)
        {
            if (messages.Count == 0)
            {
                return;
            }

            int count = Math.Min(sendMaxMessageCount, messages.Count);
            var firstMessages = GetFirstMessages(count);
            var list = new List<string>();
            foreach (var statMessage in firstMessages)
            {
                list.Add(statMessage.Serialize());
            }
            // The batch is removed before sending rather than on success, so a second Send started
            // while this one is pending takes the following messages instead of the same ones.
            messages.RemoveRange(0, count);
            ServerInteraction.Server.SendAnalytics(list, success =>
            {
                if (!success)
                {
                    messages.InsertRange(0, firstMessages);
                }
                if (onSendAnalyticsHandler != null)
                {
                    onSendAnalyticsHandler(success);
                }
            });
        }

        /// <summary>
        /// GetRange returns a copy, so the batch outlives the RemoveRange in Send and can be
        /// reinserted after a failure.
        /// </summary>
        private IEnumerable<StatMessage> GetFirstMessages(int amount)
        {
            return messages.GetRange(0, Math.Min(messages.Count, amount));
        }

        public void Add(StatMessage statMessage)
        {
            messages.Add(statMessage);
        }

        /// <summary>
        /// Created on first access.
        /// </summary>
        public static StatManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatManager();
                }
                return instance;
            }
        }

        public StatManager()
        {
        }

        /// <summary>
        /// Clamped to 500–10000 ms, so 200 becomes 500. Sender must already be registered, because
        /// the value is copied to it.
        /// </summary>
        public int SendIntervalInMilliseconds
        {
            set
            {
                sendIntervalInMilliseconds = Mathf.Clamp(value, 500, 10000);
                Sender.sendIntervalInMilliseconds = sendIntervalInMilliseconds;
            }
            get { return sendIntervalInMilliseconds; }
        }

        /// <summary>
        /// Clamped to 1–10000 messages per batch and copied to Sender, which must already be
        /// registered.
        /// </summary>
        public int SendMaxMessageCount
        {
            set
            {
                sendMaxMessageCount = Mathf.Clamp(value, 1, 10000);
                Sender.sendMaxMessageCount = sendMaxMessageCount;
            }
            get { return sendMaxMessageCount; }
        }
    }
}
