/*
 * Runs repeating or one-shot callbacks against one of three clocks. Each timer built with a
 * callback joins a static list, and UpdateAll must be called per timer type to drive them; a timer
 * leaves the list when its cycles run out or Remove is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.util
{
    public class Timer 
    {
        public delegate void OnFinish ();

        // hold all our timers in a list
        private static List<Timer> timers;

        private int cycles       = 1;
        /// <summary>
        /// Callback invocations per due tick, set by SetCalls.
        /// </summary>
        private int calls = 1;

        private TimerType timerType; // the type of time scale to use
        private double finishTime;    // when the timer is meant to finish
        private bool isPaused;       // is the timer paused
        private double pauseTime;     // how long was left on the timer
        private bool isValid;        // is the timer still running

        // member variables
        private double delay;         // how long is it set for
        private OnFinish onFinish;   // the callback when the timer is finished

        static Timer(){
            timers = new List<Timer>();
        }

        // constructor
        public Timer ( double delay, int cycles, OnFinish onFinish, TimerType timerType = TimerType.FIXED) 
        {
            // Zero cycles is stored as -1, which Call never decrements, so the timer repeats until
            // removed.
            if (cycles == 0) {
                cycles = -1;
            }

            this.timerType = timerType;
            finishTime = GetTime() + delay;
            this.onFinish = onFinish;
            isValid = true;

            this.delay = delay;
            this.cycles = cycles;

            // add our timer to the array of others
            timers.Add (this);
        }

        // contructor without a callback
        public Timer () {}

        /// <summary>
        /// The static list holds the instance, so no reference needs to be kept.
        /// </summary>
        public static void After(double delay, OnFinish callback){
            new Timer(delay, 1, callback, TimerType.FIXED);
        }

        public static void UpdateAll(TimerType timerType) 
        {
            // Iterating backwards keeps indices valid when a callback removes its own timer; the
            // bounds check covers callbacks that remove several timers.
            for(int i = timers.Count - 1; i >= 0; i--){
                if(i >= 0 && i < timers.Count){
                    Timer timer = timers[i];
                    if(timer.timerType == timerType) 
                        timer.Update();
                }
            }
        }

        public double GetFinishTime() {return finishTime;}

        protected void DoNextCycle() {
            cycles--;
            if (cycles == 0) {
                Remove ();
            }
        }

        /// <summary>
        /// Real time is unaffected by Time.timeScale; FIXED follows scaled game time.
        /// </summary>
        public double GetTime() {
            if(timerType == TimerType.TIMESCALE_INDEPENDENT) return Time.realtimeSinceStartup;
            else if(timerType == TimerType.SYNCED) return GameManager.GetTime();

            return Time.time;
        }

        public void Pause () 
        {
            if (!isPaused) {
                isPaused = true;
                // The remaining time is restored on Unpause, so 3 seconds left at pause become 3
                // seconds after unpausing.
                pauseTime = finishTime - GetTime();
            }
        }

        public void Unpause () 
        {
            if (isPaused) {
                isPaused = false;
                finishTime = GetTime() + pauseTime;
            }
        }

        // update should only be called by the main class loop
        public void Update () 
        {
            // Calls stop early once the last cycle removes the timer. The next deadline counts
            // from now, so with delay 1 a tick handled 0.3 late next fires 1.3 after the old
            // deadline.
            if (isPaused == false && GetTime() >= finishTime) {
                for(int i = 1; i <= calls; i++)
                {
                    if (isValid == true)
                    {
                        Call ();
                    }
                }

                finishTime = GetTime() + delay;
            }
        }

        public Timer Call () 
        {
            if (onFinish != null) {
                onFinish ();
            }
            if (cycles != -1) {
                DoNextCycle ();
            }
            return this;
        }

        // sets the amount of times the callback will be run per tick
        public void SetCalls(int newCalls)
        {
            calls = newCalls;
        }

        // returns true if the timer is still running
        public bool IsRunning () 
        {
            // On the last cycle the result depends on the deadline.
            if (IsValid () == false) {
                return false;
            } else if (cycles == -1 || cycles > 1) {
                return true;
            } else {
                return GetTime() < finishTime;
            }
        }

        // returns false if removed or time finished
        public bool IsValid () 
        {
            return isValid;
        }

        /// <summary>
        /// Without isAdded the deadline restarts from now; with it, the current deadline moves back
        /// by delay.
        /// </summary>
        public void Delay (double delay, bool isAdded = false) 
        {
            if (isAdded == false) {
                finishTime = GetTime() + delay;
            } else {
                finishTime = finishTime + delay;
            }
        }

        // returns the amount of time left in the current cycle
        public float GetTimeLeft () 
        {
            if (IsValid () == false) {
                return 0;
            } else if (isPaused) {
                return (float)pauseTime;
            } else {
                return Mathf.Max ((float)(finishTime - GetTime()), 0);
            }
        }

        // stops the timer
        public void Remove () 
        {
            // Calls after the first do nothing.
            if (isValid == true) {
                timers.Remove (this);
                isValid = false;
            }
        }
    
    }
}
