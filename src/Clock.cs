/*
 * Turns frame time into fixed-rate events. LateUpdate adds each frame's delta to a set of static
 * accumulators and broadcasts the matching Event_Speaker trigger once for every full interval
 * passed. The game tick (5 per second) and the 30 per second channel use scaled time, so they slow
 * or stop with the time scale; the other channels use unscaled time. A separate ushort counter,
 * advanced 60 times per second, serves multiplayer timing. The month helpers derive calendar
 * values from TimeTickSystem time.
 */
using myNameSpace.Util.Speaker;
using UnityEngine;
using UnityEngine.UI;

public class Clock : MonoBehaviour {

    public static Clock instance = null;
    /// <summary>
    /// Game tick count, advanced by AddTick five times per scaled second.
    /// </summary>
    private static int tick = 0;
    /// <summary>
    /// Advanced 60 times per unscaled second. As a ushort it wraps to 0 after 65,535, about every
    /// 18 minutes.
    /// </summary>
    private static ushort tickMultiplayer = 0;

    public static float currentTime = 0;
    private static float currentTime30fps = 0f;
    private const float _30fps = 1f/30;
    private static float currentTime10fpsUnscaled = 0f;
    private const float _10fps = 1f/10;
    private static float currentTime5fpsUnscaled = 0f;
    private const float _5fps = 1f/5;
    private static float currentTime1fpsUnscaled = 0f;
    private static float currentTime60fpsUnscaled = 0f;
    private const float _60fps = 1f / 60;
    private static float currentTime50msUnscaled = 0f;
    private const float _50ms = 1f / 20;

    /// <summary>
    /// Zeroes the counters and accumulators. It does not create the Clock object; Init does that.
    /// </summary>
    public static void Init_Static() {
        currentTime = 0;
        tick = 0;
        tickMultiplayer = 0;
        currentTime30fps = 0f;
        currentTime5fpsUnscaled = 0f;
        currentTime10fpsUnscaled = 0f;
        currentTime60fpsUnscaled = 0f;
        currentTime1fpsUnscaled = 0f;
        currentTime50msUnscaled = 0f;
    }
    public static void Init() {
        Init_Static();
        var clock = new GameObject();
        clock.name = "Clock";
        instance = clock.AddComponent<Clock>();
    }

    /// <summary>
    /// Each loop keeps the remainder beyond a whole interval, so no time is lost between frames.
    /// The count guard lets at most 11 events fire per channel in one frame, and any time left over
    /// stays in the accumulator for later frames. For example, a 0.5 s frame gives 2 ticks and
    /// carries 0.1 s.
    /// </summary>
    private void LateUpdate() {
        currentTime += Time.deltaTime;
        int count = 0;
        // The comparison is strict, so an accumulator exactly equal to the interval waits for the
        // next frame.
        while (currentTime > 1f/5) {
            currentTime -= 1f/5;
            AddTick();
            count++; if (count > 10) break;
        }

        count = 0;
        currentTime30fps += Time.deltaTime;
        while (currentTime30fps > _30fps) {
            currentTime30fps -= _30fps;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS_Late);
            count++; if (count > 10) break;
        }

        count = 0;
        // Channels from here on use unscaled time, so they keep firing while the game time scale
        // is zero.
        currentTime10fpsUnscaled += Time.unscaledDeltaTime;
        while (currentTime10fpsUnscaled > _10fps) {
            currentTime10fpsUnscaled -= _10fps;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_10FPS_Unscaled);
            count++; if (count > 10) break;
        }

        count = 0;
        currentTime5fpsUnscaled += Time.unscaledDeltaTime;
        // The named interval is 1/5 s, giving 5 events per second on this channel.
        while (currentTime5fpsUnscaled > _5fps) {
            currentTime5fpsUnscaled -= _5fps;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_5FPS_Unscaled);
            count++; if (count > 10) break;
        }

        count = 0;
        currentTime60fpsUnscaled += Time.unscaledDeltaTime;
        while (currentTime60fpsUnscaled > _60fps) {
            currentTime60fpsUnscaled -= _60fps;
            tickMultiplayer++;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_60FPS_Unscaled);
            count++; if (count > 10) break;
        }

        count = 0;
        currentTime1fpsUnscaled += Time.unscaledDeltaTime;
        while (currentTime1fpsUnscaled > 1f) {
            currentTime1fpsUnscaled -= 1f;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_1FPS_Unscaled);
            count++; if (count > 10) break;
        }

        count = 0;
        currentTime50msUnscaled += Time.unscaledDeltaTime;
        while (currentTime50msUnscaled > _50ms) {
            currentTime50msUnscaled -= _50ms;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_50ms_Unscaled);
            count++; if (count > 10) break;
        }



    }
    /// <summary>
    /// The multiples of 2, 5 and 10 are checked on the new tick value. Tick 10 therefore fires
    /// Tick, Tick_2, Tick_5 and Tick_10 in that order, each followed by its Late event.
    /// </summary>
    private void AddTick() {
        tick += 1;
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_Late);
        if (tick % 2 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2_Late);
        }

        if (tick % 5 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5_Late);
        }

        if (tick % 10 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10_Late);
        }
    }

    /// <summary>
    /// Instance accessor for the shared static count.
    /// </summary>
    public int GetTick() {
        return tick;
    }

    public static ushort GetMultiplayerTick() {
        return tickMultiplayer;
    }

    /// <summary>
    /// Game months follow TimeTickSystem: 900 ticks a month, starting in January of year 1.
    /// </summary>
    public static event System.EventHandler OnNewMonth;
    private const int TICKS_PER_MONTH = 900;
    private static int month;

    /// <summary>
    /// Drops old month listeners; call after TimeTickSystem.Init or Init_Load.
    /// </summary>
    public static void Init_Month() {
        OnNewMonth = null;
        // Records the current month so the first time tick after this call does not report a
        // change.
        month = GetMonthUncapped();
        // The handler runs on every time tick and raises OnNewMonth only when the computed month
        // differs from the stored one.
        TimeTickSystem.OnTimeTick += (object sender, TimeTickSystem.OnTimeTickEventArgs e) => {
            if (GetMonthUncapped() != month) {
                month = GetMonthUncapped();
                OnNewMonth?.Invoke(null, System.EventArgs.Empty);
            }
        };
    }

    public static int GetMonthUncapped() {
        // Uses integer division, so a time of 11,700 gives month 13.
        return TimeTickSystem.GetTime() / TICKS_PER_MONTH;
    }

    public static string GetMonthString() {
        // Wraps the uncapped month into 0 to 11, so month 13 gives index 1.
        return MyUtils.GetMonthName(GetMonthUncapped() % 12);
    }

    public static int GetYear() {
        // Years count from 1, so month 13 gives 1 + 13 / 12 = 2.
        return 1 + GetMonthUncapped() / 12;
    }

    public static float GetSecondsAgoMultiplayerTick(ushort testTick) {
        // The difference is taken back into ushort range, so after a wrap it stays small:
        // 5 minus 65530 gives 11.
        int ticksDiff = (ushort)(tickMultiplayer - testTick);
        // There are 60 ticks per second, so a difference of 120 gives 2 seconds.
        return ticksDiff/60f;
    }
    public int GetMapMaxTicks() {
        // 3000 ticks, which at five ticks per second is 600 seconds.
        return 600 * 5;
    }

    public static string TicksToString(int tickAmount) {
        // Ticks are converted to whole seconds at five per second, then split into minutes and
        // seconds, each padded to two digits: 637 ticks gives 127 s and "02:07". Minutes are not
        // capped, so 3000 ticks gives "10:00".
        int timeInSeconds = Mathf.RoundToInt(tickAmount * (1f / 5));
        int min = (int)Mathf.Floor(timeInSeconds / 60f);
        int sec = timeInSeconds - (min * 60);

        string secString;
        string minString;
        if (min >= 10) {
            minString = "" + min;
        } else {
            minString = "0" + min;
        }

        if (sec >= 10) {
            secString = "" + sec;
        } else {
            secString = "0" + sec;
        }


        return minString + ":" + secString;
    }
}
