/*
 * Payload for a tutorial step, sent as step_id; it carries no player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class TutorStartParameters : BaseParameters
    {
        public int step_id;
        public TutorStartParameters(int tutorID)
        {
            step_id = tutorID;
        }
    }
}
