/*
 * Exercises the timer and button helpers by driving the engine host. Each test resets or starts a
 * host, registers callbacks that bump local variables, runs frames or scripted input, then asserts
 * how often each callback ran.
 */
using CodeMonkey.Utils;
using UnityEngine;
using Xunit;

[Collection("Program")]
public class UtilityTests {
    [Fact]
    public void FunctionTimerFiresOnceAfterItsTimeAndFunctionPeriodicRepeats() {
        EngineHost.Reset();
        int timerCount = 0, periodicCount = 0;
        FunctionTimer.Create(() => timerCount++, .5f);
        FunctionPeriodic.Create(() => periodicCount++, .1f);
        // After 14 frames the 0.5 s timer must not have fired yet. After 60 frames in total it
        // must have fired exactly once, while the 0.1 s periodic function has run 19 or 20 times.
        EngineHost.Run(14);
        Assert.Equal(0, timerCount);
        EngineHost.Run(46);
        Assert.Equal(1, timerCount);
        Assert.InRange(periodicCount, 19, 20);
    }

    [Fact]
    public void StoppedTimerNeverFires() {
        EngineHost.Reset();
        bool fired = false;
        FunctionTimer.Create(() => fired = true, .2f, "timer");
        // Stopping by name before any frame runs means the function is never invoked, even after
        // 20 frames.
        FunctionTimer.StopAllTimersWithName("timer");
        EngineHost.Run(20);
        Assert.False(fired);
    }

    [Fact]
    public void ButtonUIRunsClickFuncOnClickAndRightClickFuncOnRightClick() {
        var run = new HostRun("BattleRoyaleTycoon_MainMenu");
        // The scripted input below finds the button by its GameObject name, TestButton.
        var button = new GameObject("TestButton", typeof(RectTransform), typeof(Button_UI)).GetComponent<Button_UI>();
        int left = 0, right = 0;
        button.ClickFunc = () => left++;
        button.MouseRightClickFunc = () => right++;
        run.Do("click TestButton", "rclick TestButton");
        Assert.Equal(1, left);
        Assert.Equal(1, right);
    }
}
