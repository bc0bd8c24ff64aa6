using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The util Timer run by the frame loop: GameController's FixedUpdate ticks FIXED timers and its
    /// Update the SMOOTH and TIMESCALE_INDEPENDENT ones (its Start stops at GameController.cs:52,
    /// where the loading screen needs the UI). And a price that follows the server's time left.
    /// </summary>
    public class TimerTests : EngineTest
    {
        private readonly GameController controller;

        public TimerTests()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
            controller = new GameObject("GameController").AddComponent<GameController>();
            EngineLoop.Step();
        }

        [Fact]
        public void FrameLoopRunsEachKindOfTimerForItsCycles()
        {
            int fixedCalls = 0;
            int smoothCalls = 0;
            bool after = false;
            new Timer(0.1, 3, () => fixedCalls++);
            Timer smooth = new Timer(0.25, 0, () => smoothCalls++, TimerType.SMOOTH);
            Timer.After(0.5, () => after = true);

            EngineLoop.Run(0.4f);
            Assert.False(after);
            Assert.Equal(1, smoothCalls);

            EngineLoop.Run(1.6f);
            Assert.True(after);
            Assert.Equal(3, fixedCalls);
            Assert.InRange(smoothCalls, 6, 8);
            Assert.True(smooth.IsRunning());

            int callsBeforeRemove = smoothCalls;
            smooth.Remove();
            EngineLoop.Run(1f);
            Assert.Equal(callsBeforeRemove, smoothCalls);
            Assert.False(smooth.IsRunning());
        }

        [Fact]
        public void PausedTimersWaitAndScaledTimeStopsAllButIndependentOnes()
        {
            int fixedCalls = 0;
            int independentCalls = 0;
            Timer paused = new Timer(1, 1, () => fixedCalls++);
            new Timer(0.5, 1, () => independentCalls++, TimerType.TIMESCALE_INDEPENDENT);

            EngineLoop.Run(0.4f);
            paused.Pause();
            EngineLoop.Run(2f);
            Assert.Equal(0, fixedCalls);
            Assert.Equal(1, independentCalls);
            Assert.InRange(paused.GetTimeLeft(), 0.55f, 0.65f);

            paused.Unpause();
            Time.timeScale = 0f;
            EngineLoop.Run(2f);
            Assert.Equal(0, fixedCalls);

            Time.timeScale = 1f;
            controller.pauseTimers = true;
            EngineLoop.Run(1f);
            Assert.Equal(0, fixedCalls);

            controller.pauseTimers = false;
            EngineLoop.Step();
            Assert.Equal(1, fixedCalls);
        }

        [Fact]
        public void RushCostIsTheShareOfTheServerTimeLeftRoundedUp()
        {
            GameData.Setup();
            PlayerDataVO player = new PlayerDataVO();
            GameData.Refresh(player, 1000);

            PlayerUnitLevelVO research = new PlayerUnitLevelVO();
            research.skipCost = 90;
            research.researchTime = 600;

            research.startTime = 700;
            Assert.Equal(300, research.GetTimeLeft());
            Assert.Equal(45, research.GetFinishCost());

            research.startTime = 1000;
            Assert.Equal(90, research.GetFinishCost());

            research.startTime = 990;
            Assert.Equal(89, research.GetFinishCost());

            research.startTime = 300;
            Assert.Equal(0, research.GetFinishCost());
        }
    }
}
