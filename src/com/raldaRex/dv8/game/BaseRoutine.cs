using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.game
{
    // Base class for AI routines
    public class BaseRoutine
    {
        // The AI Unit behavior this is attached to
        public UnitObject unitObject;
        protected float nextRunTime;

        // Checks if the routine can be run.
        public virtual bool IsReady()
        {
            // Runs as soon as nextRunTime is reached. It is 0 after ResetTime, so the next check
            // passes.
            return (Time.time >= nextRunTime);
        }

        // Perform the routine
        public virtual bool OnPerform()
        {
            return true;
        }

        // Sets up the next time we should attempt to Perform() this routine
        public virtual float OnGetNextTime()
        {
            return 1;
        }

        // called after AI Unit has been fully initialized
        public virtual void OnInitialize()
        {

        }

        public void Initialize(UnitObject gridObject)
        {
            unitObject = gridObject;
            OnInitialize();
        }

        public void SetNextTime()
        {
            // The delay is measured from now, not from the previous planned time, so late runs do
            // not bunch up.
            nextRunTime = Time.time + OnGetNextTime();
        }

        public void ResetTime()
        {
            nextRunTime = 0;
        }

        public void Perform()
        {
            if (IsReady())
            {
                // Returning false leaves the timer as it is, so the routine is tried again on the
                // next call.
                if (OnPerform())
                    SetNextTime();
            }
        }
    }
}
