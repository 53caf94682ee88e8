/*
 * Counts game ticks and raises events on a fixed period. Create attaches a periodic logic that
 * calls TickTime every tickTime seconds. Each call advances the shared static time counter, fires
 * OnTimeTick, and also fires the 5-, 50- and 100-tick events when time is a multiple of those.
 * Call Init or Init_Load first to clear subscribers, then Create. Save and Load carry only the
 * counter.
 */
using System;
using UnityEngine;
using static MyUtils;

public class TimeTickSystem {

    private static V_Object timeObject;
    private static V_ObjectLogic_Periodic timeObjectLogicPeriodic;

    private static int time;
    private static float tickTimeAmount;

    /// <summary>
    /// Set only by Create and cleared by CleanUp; Pause and Resume return early while it is false,
    /// because the periodic logic does not exist yet.
    /// </summary>
    private static bool isInit = false;

    public class OnTimeTickEventArgs : EventArgs {
        public int time;
    }

    public static event EventHandler<OnTimeTickEventArgs> OnTimeTick;
    public static event EventHandler<OnTimeTickEventArgs> OnTimeTick_5;
    public static event EventHandler<OnTimeTickEventArgs> OnTimeTick_50;
    public static event EventHandler<OnTimeTickEventArgs> OnTimeTick_100;

    public static void CleanUp() {
        isInit = false;

        timeObject = null;
        timeObjectLogicPeriodic = null;

        OnTimeTick = null;
        OnTimeTick_5 = null;
        OnTimeTick_50 = null;
        OnTimeTick_100 = null;
    }

    public static void Init() {
        CleanUp();
        time = 0;

    }

    public static void Init_Load(string save) {
        CleanUp();
        Load(save);

    }

    public static void Create(float tickTime) {
        isInit = true;
        tickTimeAmount = tickTime;
        timeObject = V_Object.CreateObject(V_Main.UpdateType.TimeTickSystem);
        timeObjectLogicPeriodic = new V_ObjectLogic_Periodic(tickTime, TickTime);
        timeObject.AddActiveLogic(timeObjectLogicPeriodic);
    }

    private static void TickTime() {

        time++;
        if(OnTimeTick != null) OnTimeTick(null, new OnTimeTickEventArgs { time = time });
        // The events nest by modulo: at time 100 all four fire, in the order 1, 5, 50, 100; at
        // time 50 all but the 100-tick event fire.
        if(time % 5 == 0) {
            if(OnTimeTick_5 != null) OnTimeTick_5(null, new OnTimeTickEventArgs { time = time });
        }
        if(time % 50 == 0) {
            if(OnTimeTick_50 != null) OnTimeTick_50(null, new OnTimeTickEventArgs { time = time });
        }
        if(time % 100 == 0) {
            if(OnTimeTick_100 != null) OnTimeTick_100(null, new OnTimeTickEventArgs { time = time });
        }
    }

    public static int GetTime() {
        return time;
    }


    public static float GetTickTimeAmount() {
        return tickTimeAmount;
    }

    /// <summary>
    /// Rounds to the nearest whole tick: with a 0.2 s tick, 1 second gives 5 ticks and 0.25 seconds
    /// gives 1.
    /// </summary>
    public static int GetTickFromSeconds(float seconds) {
        return Mathf.RoundToInt(seconds / tickTimeAmount);
    }

    public static float GetSecondsFromTick(int tick) {
        return tick * tickTimeAmount;
    }

    public static void Pause() {
        if(!isInit) return;
        timeObjectLogicPeriodic.SetInactive();
    }

    public static void Resume() {
        if(!isInit) return;
        timeObjectLogicPeriodic.SetActive();
    }

    public static string Save() {

        string[] saveArr = new string[] {
            "" + time,
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "TIMETICKSYSTEM");
    }

    public static void Load(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "TIMETICKSYSTEM");
        time = int.Parse(saveArr[0]);
        // Saving the parsed value again and comparing it with the input flags text that does not
        // round-trip; the loaded time is kept either way.
        if(Save() != save) {
            Debug.LogError("Invalid Save!\n" + Save() + "\n" + save);
        }
    }





}
