/*
 * Payload for finishing a tutorial: the step id from TutorStartParameters plus the failed step and
 * the duration.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class TutorCompleteParameters : TutorStartParameters
    {
        public int failstep;
        public int duration;

        public TutorCompleteParameters(int tutorID, int failstep, int duration) :base(tutorID)
        {
            this.failstep = failstep;
            this.duration = duration;
        }
    }
}
