/*
 * Timers that measure elapsed time against a target duration and support pause, resume, progress
 * ratio, reset and early finish. ICrono holds the shared fields and a factory that picks Crono,
 * which reads unscaled real time from Time.realtimeSinceStartup, or CronoVariable, which reads
 * scaled game time from Time.time. FixedCronoMilliseconds repeats the same logic in double
 * milliseconds using TimeUtils.Instance.getMillisecondsFromStart. Each timer starts counting when
 * constructed. Pausing freezes the elapsed value, and resuming shifts the start time back so
 * counting continues from that value.
 */
using UnityEngine;

public class Crono : ICrono
{
    /// <summary>
    /// Counting begins at construction; _toSeconds is the duration in seconds.
    /// </summary>
    public Crono(float _toSeconds)
    {
        mStartTime = Time.realtimeSinceStartup;
        mToSeconds = _toSeconds;
        mPausedTime = 0f;
        mPaused = false;
    }

    public override float ProportionPerOneInv
    {
        get
        {
            // Remaining fraction, e.g. progress 0.25 gives 0.75.
            return 1 - ProportionPerOne;
        }
    }

    public override bool Finished
    {
        get
        {
            if (mPaused)
            {
                // While paused, the frozen elapsed value is compared instead of the live clock.
                return mPausedTime > mToSeconds; 
            }
            else
            {
                // A zero duration counts as finished immediately while running.
                if (mToSeconds == 0)
                    return true;

                float dif = Time.realtimeSinceStartup - mStartTime;
                // Strict comparison: elapsed exactly equal to the duration is not yet finished.
                return dif > mToSeconds;
            }
        }
    }

    public override float ProportionPerOne
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime / mToSeconds;
            }
            else
            {
                // Zero duration reports 0 progress rather than dividing by zero.
                if (mToSeconds == 0)
                    return 0;

                float sec = Time.realtimeSinceStartup - mStartTime;
                // Not clamped: with start 10, duration 4 and clock 13 this gives 0.75, and at
                // clock 18 it gives 2.0.
                return sec / mToSeconds;
            }
        }
    }

    public override float CurrentTime
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime;
            }
            else
            {
                if (mToSeconds == 0)
                    return 0;

                // Elapsed seconds since the start, or since the adjusted start after a resume.
                return (float)(Time.realtimeSinceStartup - mStartTime);
            }
        }
    }

    public override float TotalTime
    {
        get
        {
            return mToSeconds;
        }
    }

    public override bool Paused
    {
        get
        {
            return mPaused;
        }
        set
        {
            mPaused = value;

            //Paused the timer
            if (mPaused)
            {
                // Elapsed time is frozen here, e.g. start 10 and pause at 13 store 3.
                mPausedTime = Time.realtimeSinceStartup - mStartTime;
            }
            else
            {
                // Resuming rebuilds the start from the frozen value, e.g. resume at 20 with 3
                // stored sets start to 17, so elapsed carries on from 3.
                mStartTime = Time.realtimeSinceStartup - mPausedTime;
            }
        }
    }

    public override void reset(float fNewTime = -1)
    {
        // Restarts counting from now and clears any pause.
        mStartTime = Time.realtimeSinceStartup;
        mPausedTime = 0f;
        mPaused = false;

        // -1 is the sentinel meaning keep the current duration.
        if (fNewTime != -1)
        {
            mToSeconds =  fNewTime;
        }
    }

    public override void finish()
    {
        // Shrinks the duration to the time elapsed so far, so Finished turns true as soon as the
        // clock moves past it.
        mToSeconds = (float)(Time.realtimeSinceStartup - mStartTime);
    }
}

/// <summary>
/// This clock doesn't continue when the player is distracted
/// </summary>
public class CronoVariable : ICrono
{
    public CronoVariable(float _toSeconds)
    {
        // Time.time is scaled game time, so this timer slows or stops with Time.timeScale and only
        // advances between frames.
        mStartTime = Time.time;

        mToSeconds = _toSeconds;
        mPausedTime = 0f;
        mPaused = false;
    }

    public override float ProportionPerOneInv
    {
        get
        {
            return 1 - ProportionPerOne;
        }
    }

    public override bool Finished
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime > mToSeconds;
            }
            else
            {
                if (mToSeconds == 0)
                    return true;

                // Same finish test as Crono, but measured in game time.
                float dif = Time.time - mStartTime;
                return dif > mToSeconds;
            }
        }

    }

    public override float ProportionPerOne
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime / mToSeconds;
            }
            else
            {
                if (mToSeconds == 0)
                    return 0;

                float sec = Time.time - mStartTime;
                return sec / mToSeconds;
            }
        }

    }

    public override float CurrentTime
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime;
            }
            else
            {
                if (mToSeconds == 0)
                    return 0;

                return (float)(Time.time - mStartTime);
            }
        }
    }

    public override float TotalTime
    {
        get
        {
            return mToSeconds;
        }
    }

    public override bool Paused
    {
        get
        {
            return mPaused;
        }
        set
        {
            mPaused = value;

            //Pause the timer
            if (mPaused)
            {
                // Frozen elapsed game time; resuming below rebases the start against Time.time.
                mPausedTime = Time.time - mStartTime;
            }
            else
            {
                mStartTime = Time.time - mPausedTime;
            }
        }
    }

    public override void reset(float fNewTime = -1)
    {
        mStartTime = Time.time;
        mPausedTime = 0;
        mPaused = false;

        if (fNewTime != -1)
        {
            mToSeconds = fNewTime;
        }
    }

    public override void finish()
    {
        // Ends the timer early by setting the duration to the game time elapsed so far.
        mToSeconds = (float)(Time.time - mStartTime);
    }
}


/// <summary>
/// This cron is only intended to use to measure exactly the time trans curred between events. For animations and changes in the user interface, ICrono is a better alternative.
/// </summary>
public class FixedCronoMilliseconds
{
    /// <summary>
    /// Same state as ICrono, but in double milliseconds.
    /// </summary>
    protected bool mPaused;
    protected double mPausedTime = 0;

    /// <summary>
    /// Overwritten by the constructor with the current millisecond clock reading.
    /// </summary>
    protected double mStartTime = 1;
    protected double mToMilliseconds = 1;

    public FixedCronoMilliseconds(double _toMilliseconds)
    {
        // Counting begins at construction.
        mStartTime = TimeUtils.Instance.getMillisecondsFromStart();

        mToMilliseconds = _toMilliseconds;
        mPausedTime = 0;
        mPaused = false;
    }

    public double ProportionPerOneInv
    {
        get
        {
            return 1 - ProportionPerOne;
        }
    }

    public bool Finished
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime > mToMilliseconds;
            }
            else
            {
                // Zero duration is finished immediately while running.
                if (mToMilliseconds == 0)
                    return true;

                double dif = TimeUtils.Instance.getMillisecondsFromStart() - mStartTime;
                return dif > mToMilliseconds;
            }
        }
    }

    public double ProportionPerOne
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime / mToMilliseconds;
            }
            else
            {
                if (mToMilliseconds == 0)
                    return 0;

                double sec = (TimeUtils.Instance.getMillisecondsFromStart() - mStartTime);
                // Progress ratio, not clamped, e.g. 1500 ms elapsed of 1000 gives 1.5.
                return sec / mToMilliseconds;
            }
        }
    }

    public double CurrentTime
    {
        get
        {
            if (mPaused)
            {
                return mPausedTime;
            }
            else
            {
                if (mToMilliseconds == 0)
                    return 0;

                // Elapsed milliseconds since the start or the adjusted start.
                return (TimeUtils.Instance.getMillisecondsFromStart() - mStartTime);
            }
        }
    }

    /// <summary>
    /// Gets the time length.
    /// </summary>
    public double TotalTime
    {
        get
        {
            return mToMilliseconds;
        }
    }

    /// <summary>
    /// Paused or starts the time
    /// </summary>
    public bool Paused
    {
        get
        {
            return mPaused;
        }
        set
        {
            mPaused = value;

            //Pause the timer
            if (mPaused)
            {
                // Freezes elapsed milliseconds so CurrentTime and Finished stop moving.
                mPausedTime = TimeUtils.Instance.getMillisecondsFromStart() - mStartTime;
            }
            else
            {
                // Rebases the start so elapsed time resumes from the frozen value.
                mStartTime = TimeUtils.Instance.getMillisecondsFromStart() - mPausedTime;
            }
        }
    }

    /// <summary>
    /// Restart the clock
    /// </summary>
    public void reset(double _toMilliseconds = -1)
    {
        mStartTime = TimeUtils.Instance.getMillisecondsFromStart();
        mPausedTime = 0;
        mPaused = false;

        // -1 keeps the current duration.
        if (_toMilliseconds != -1)
        {
            mToMilliseconds = _toMilliseconds;
        }
    }

    public void finish()
    {
        // Sets the duration to the elapsed milliseconds, ending the timer early.
        mToMilliseconds = (TimeUtils.Instance.getMillisecondsFromStart() - mStartTime);
    }
}

/// <summary>
/// Base clock in seconds, intended for animations and changes in the user interface.
/// </summary>
public abstract class ICrono
{
    /// <summary>
    /// Shared by both subclasses: mStartTime is the clock reading at start or the rebased one after
    /// a resume, mPausedTime is elapsed time frozen at pause, and mToSeconds is the target
    /// duration.
    /// </summary>
    protected bool mPaused;
    protected float mPausedTime = 0;

    protected float mStartTime = 1;
    protected float mToSeconds = 1;

    /// <summary>
    /// E_FIXED selects real-time counting (Crono) and E_VARIABLE selects game-time counting
    /// (CronoVariable).
    /// </summary>
    public enum eType
    {
        E_FIXED,
        E_VARIABLE
    }

    public static ICrono newFixedCrono(float _seconds)
    {
        return new Crono(_seconds);
    }

    public static ICrono newVariableCrono(float _seconds)
    {
        return new CronoVariable(_seconds);
    }

    /// <summary>
    /// Any value other than E_FIXED produces a variable timer.
    /// </summary>
    public static ICrono newCrono(float _seconds, eType _type){
        if(_type == eType.E_FIXED){
            return newFixedCrono(_seconds);
        }

        return newVariableCrono(_seconds);
    }

    /// <summary>
    /// Implementations return 1 minus ProportionPerOne.
    /// </summary>
    public abstract float ProportionPerOneInv
    {
        get;
    }

    /// <summary>
    /// Implementations treat a zero duration as finished while running.
    /// </summary>
    public abstract bool Finished
    {
        get;
    }

    public abstract float ProportionPerOne
    {
        get;
    }

    /// <summary>
    /// Elapsed seconds, frozen while paused.
    /// </summary>
    public abstract float CurrentTime
    {
        get;
    }

    /// <summary>
    /// Gets the time length.
    /// </summary>
    public abstract float TotalTime
    {
        get;
    }

    /// <summary>
    /// Paused or starts the time
    /// </summary>
    public abstract bool Paused
    {
        get;
        set;
    }

    /// <summary>
    /// Restart the clock
    /// </summary>
    public abstract void reset(float fNewTime = -1);

    /// <summary>
    /// Implementations end the timer by shrinking the duration to the elapsed time.
    /// </summary>
    public abstract void finish();
}
