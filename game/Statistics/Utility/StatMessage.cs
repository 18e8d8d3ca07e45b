/*
 * One analytics event as sent to the server: its type as an integer, the seconds elapsed since
 * Persistence.UTC_START truncated to int, and its payload, serialized under the keys event_type,
 * time and params.
 */
using LitJson;
using ServerInteraction.Objects;
using Statistics.Parameters;

namespace Statistics.Utility
{
    internal class StatMessage:SerializableObject
    {
        [JsonAlias("event_type")]
        public int eventType;

        [JsonAlias("time")] 
        public int utc;
        
        [JsonAlias("params")]
        public BaseParameters parameters;

        public string sig;

        public StatMessage(AnalyticEvent analyticEvent, BaseParameters parameters)
        {
            utc = (int) (System.DateTime.UtcNow - Persistence.UTC_START).TotalSeconds;
            eventType = (int) analyticEvent;
            this.parameters = parameters;
        }
    }
}
