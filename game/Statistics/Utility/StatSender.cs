/*
 * Drives periodic analytics sending. The first StatSender registers itself with StatManager in
 * Start and runs a coroutine that waits, calls StatManager.Send, and repeats for as long as it
 * runs. After a failed send, or while there is no session id, it waits failIntervalInSeconds
 * instead of the normal interval.
 */
using System.Collections;
using UnityEngine;

namespace Statistics.Utility
{
    public class StatSender : MonoBehaviour
    {
        private bool wasFail = false;

        public int sendIntervalInMilliseconds = 1000;
        public int sendMaxMessageCount = 1000;

        public int failIntervalInSeconds = 10;

        private void Awake()
        {
            // A later copy destroys its own GameObject once a sender is registered, so only one
            // sender keeps running.
            if (StatManager.Instance.Sender)
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            StatManager.Instance.Sender = this;
            StartCoroutine(SendCoroutine());
        }

        IEnumerator SendCoroutine()
        {
            while (true)
            {
                if (wasFail || string.IsNullOrEmpty(ServerInteraction.Server.Sid))
                {
                    yield return new WaitForSeconds(failIntervalInSeconds);
                }
                else
                {
                    yield return new WaitForSeconds(sendIntervalInMilliseconds / 1000f);
                }
                // Send returns without calling the handler when the queue is empty, so wasFail
                // keeps its last value until a batch is actually sent.
                StatManager.Instance.Send(OnSendAnalyticsHandler);
            }
        }

        private void OnSendAnalyticsHandler(bool success)
        {
            wasFail = !success;
            // Success or failure is logged only when a server connector exists and is in debug
            // mode.
            if (ServerInteraction.Server.serverConnector && ServerInteraction.Server.serverConnector.isDebug)
            {
                if (success)
                {
                    Debug.Log("Analytic successfuly send to server");
                }
                else
                {
                    Debug.LogWarning("Analytic FAILED send to server");
                }
            }
        }
    }
}
