/*
 * Extends the star fill with a locked full state and a one-time punch animation. Once IsFull is
 * set, the bar is drawn full through the base SetInstant, and later Set and SetInstant calls are
 * ignored. Punch plays an iTween scale punch and raises Punched, which the final window uses to
 * fly the star's reward label.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VictoryWindow
{
    class FillStarUISpecial : FillStarUI
    {
        public event Action<FillStarUISpecial> Punched;

        [SerializeField]
        protected Vector3 scaleValue = new Vector3(0.8f,0.8f,0.8f);
        [SerializeField]
        protected float time = 1.5f;

        [SerializeField] 
        protected RewardLabel rewardLabel;

        public RewardLabel RewardLabel
        {
            get { return rewardLabel; }
        }

        private bool isFull;
        private bool punched;

        public bool IsFull
        {
            get
            {
                return isFull;
            }
            set
            {
                isFull = value;
                if (isFull)
                {
                    // Calls the base directly because this class's SetInstant returns early once
                    // isFull is set.
                    base.SetInstant(1);
                }
            }
          
        }

        public override void Set(float targetPercent, float delay = 0)
        {
            if(isFull)
                return;
  
            base.Set(targetPercent, delay);
        }

        public override void SetInstant(float percent)
        {
            if (isFull)
                return;
            base.SetInstant(percent);
        }

        public void Punch()
        {
            // punched is never reset, so a star punches and raises Punched at most once.
            if(punched)
               return;

            punched = true;
            var args = new Hashtable();
            // Punch amount and duration come from the inspector fields.
            args["amount"] = this.scaleValue;
            args["time"] = time;
            iTween.PunchScale(gameObject, args);
            FirePunched(this);
        }

        protected virtual void FirePunched(FillStarUISpecial obj)
        {
            var handler = Punched;
            if (handler != null) handler(obj);
        }
    }
}
