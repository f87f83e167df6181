/*
 * Gathers time helpers around the local clock. A lazily created singleton holds a start reading in
 * milliseconds since the Epoch field, and static methods format clock times and durations and
 * measure seconds until the next day, Monday or month start. setInitialMilliseconds must run
 * before getMillisecondsFromStart; otherwise the start stays zero and the result is the whole
 * count since the Epoch. GetUnit picks a translation key for the largest unit that fits, and GetH
 * and GetDH look such keys up through TranslationsManager.
 */
using UnityEngine;

public class TimeUtils {

    static private TimeUtils sInstance;

    static public TimeUtils Instance {
        get {
            if ( sInstance == null ) {
                sInstance = new TimeUtils();
            }

            return sInstance;
        }
    }
    
    private TimeUtils() {
		
	}

	public void setInitialMilliseconds() {
        mStartMilliseconds = ( System.DateTime.Now - Epoch ).TotalMilliseconds;
	}

    /// <summary>
    /// Both readings subtract the same Epoch, so only the gap between the two local clock readings
    /// is left.
    /// </summary>
    public double getMillisecondsFromStart() {
        return ( System.DateTime.Now - Epoch ).TotalMilliseconds - mStartMilliseconds;
    }

    /// <summary>
    /// Hour is not padded, minutes and seconds are two digits, e.g. "9:05:03".
    /// </summary>
    public static string NowStr() {
        return System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString( "00" ) + ":" + System.DateTime.Now.Second.ToString( "00" );
    }

    /// <summary>
    /// Takes milliseconds; integer division drops the sub-second part, so 90500 becomes 90 seconds
    /// after the Epoch, which is then shown as local time in H:MM:SS form.
    /// </summary>
    public static string FromUnixTimeStr( long unixTime ) {
        System.DateTime time = new System.DateTime( 1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc );
        time = time.AddSeconds( unixTime / 1000 );

        System.DateTime dateTime = time.ToLocalTime();
        return dateTime.Hour.ToString() + ":" + dateTime.Minute.ToString( "00" ) + ":" + dateTime.Second.ToString( "00" );
    }

    /// <summary>
    /// DateTime subtraction ignores Kind, so the local reading is compared with the Epoch's clock
    /// fields as they stand.
    /// </summary>
    public static double NowDouble() {
        return ( System.DateTime.Now - Epoch ).TotalSeconds;
    }

    public static System.DateTime Now() {
        return System.DateTime.Now;
    }

    public static System.DateTime NowUtc() {
        return System.DateTime.UtcNow;
    }

    public static System.DayOfWeek Today() {
        return System.DateTime.Now.DayOfWeek;
    }

    public static string LocalTimeISO() {
        return System.DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" );
    }

    /// <summary>
    /// Converts seconds to an H:MM:SS string
    /// </summary>
    public static string SecondsToTimeStr( double _seconds ) {
        System.DateTime now = Now();
        System.DateTime target = now;
        target = target.AddSeconds( _seconds );

        System.TimeSpan result = target - now;
        return ( result.Days * 24 + result.Hours ) + ":" + result.Minutes.ToString( "00" ) + ":" + result.Seconds.ToString( "00" );
    }

    /// <summary>
    /// Month here is a fixed 30 days; GetUnit and the Get formatters rely on these fixed sizes.
    /// </summary>
    static public readonly double MINUTE_TO_SECONDS = 60;
    static public readonly double HOUR_TO_SECONDS = 60 * MINUTE_TO_SECONDS;
    static public readonly double DAY_TO_SECONDS = 24 * HOUR_TO_SECONDS;
    static public readonly double WEEK_TO_SECONDS = 7 * DAY_TO_SECONDS;
    static public readonly double MONTH_TO_SECONDS = 30 * DAY_TO_SECONDS;
    static public readonly System.DateTime Epoch = new System.DateTime( 1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc );

    /// <summary>
    /// Replaces _timeLeft, in seconds, with its count in the largest unit below that unit's limit,
    /// and sets the matching key; integer division truncates at each step. Example: 7200 is not
    /// below 60, becomes 120 minutes, not below 60, becomes 2 hours, below 24, so TID_HOUR_PLURAL
    /// with _timeLeft 2. Zero leaves the key empty and the value 0. Years are 12 of the 30-day
    /// months.
    /// </summary>
    static public void GetUnit( ref long _timeLeft, ref string _timeUnit ) {
        _timeUnit = string.Empty;

        if ( _timeLeft != 0 ) {
            if ( _timeLeft < 60 ) {
                if ( _timeLeft == 1 ) {
                    _timeUnit = "TID_SECOND_SINGULAR";
                } else {
                    _timeUnit = "TID_SECOND_PLURAL";
                }
                return;
            }

            _timeLeft = _timeLeft / 60;
            if ( _timeLeft < 60 ) {
                if ( _timeLeft == 1 ) {
                    _timeUnit = "TID_MINUTE_SINGULAR";
                } else {
                    _timeUnit = "TID_MINUTE_PLURAL";
                }
                return;
            }

            _timeLeft = _timeLeft / 60;
            if ( _timeLeft < 24 ) {
                if ( _timeLeft == 1 ) {
                    _timeUnit = "TID_HOUR_SINGULAR";
                } else {
                    _timeUnit = "TID_HOUR_PLURAL";
                }
                return;
            }

            _timeLeft = _timeLeft / 24;
            if ( _timeLeft < 30 ) {
                if ( _timeLeft == 1 ) {
                    _timeUnit = "TID_DAY_SINGULAR";
                } else {
                    _timeUnit = "TID_DAY_PLURAL";
                }
                return;
            }

            _timeLeft = _timeLeft / 30;
            if ( _timeLeft < 12 ) {
                if ( _timeLeft == 1 ) {
                    _timeUnit = "TID_MONTH_SINGULAR";
                } else {
                    _timeUnit = "TID_MONTH_PLURAL";
                }
                return;
            }

            _timeLeft = _timeLeft / 12;
            if ( _timeLeft == 1 ) {
                _timeUnit = "TID_YEAR_SINGULAR";
            } else {
                _timeUnit = "TID_YEAR_PLURAL";
            }
        }
    }

    /// <summary>
    /// Hours are not capped at 24, so 3725 gives 1 hour, 125 left, 2 minutes, 5 left: "1:02:05".
    /// </summary>
    static public string GetHMS( long _timeLeft ) {
        string toReturn = string.Empty;
        long numHours = _timeLeft / ( long )3600;
        _timeLeft = _timeLeft % 3600;

        long numMinutes = _timeLeft / ( long )60;
        _timeLeft = _timeLeft % 60;

        toReturn = ( ( int )numHours ).ToString();
        toReturn += ":";

        if ( numMinutes < 10 )
            toReturn += "0";
        toReturn += ( ( int )numMinutes ).ToString();

        toReturn += ":";
        if ( _timeLeft < 10 )
            toReturn += "0";
        toReturn += ( ( int )_timeLeft ).ToString();
        return toReturn;
    }

    /// <summary>
    /// The number and the translated key are joined with no space, and the leftover minutes and
    /// seconds are dropped; 5400 gives "1" plus the singular hour text.
    /// </summary>
    static public string GetH( long _timeLeft ) {
        string toReturn = string.Empty;
        long numHours = _timeLeft / ( long )3600;
        _timeLeft = _timeLeft % 3600;

        toReturn = ( ( int )numHours ).ToString();
        toReturn += TranslationsManager.Instance.get( ( numHours == 1 ) ? "TID_HOUR_SINGULAR" : "TID_HOUR_PLURAL" );
        return toReturn;
    }

    /// <summary>
    /// 90061 splits into 1 day, 1 hour, 1 minute and 1 second, giving "1:01:01:01"; every field but
    /// days is padded to two digits.
    /// </summary>
    static public string GetDHMS( long _timeLeft ) {
        string toReturn = string.Empty;
        long numDays = _timeLeft / ( long )( DAY_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( DAY_TO_SECONDS );

        long numHours = _timeLeft / ( long )( HOUR_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( HOUR_TO_SECONDS );

        long numMinutes = _timeLeft / ( long )( MINUTE_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( MINUTE_TO_SECONDS );

        toReturn = ( ( int )numDays ).ToString();
        toReturn += ":";

        if ( numHours < 10 )
            toReturn += "0";

        toReturn += ( ( int )numHours ).ToString();
        toReturn += ":";

        if ( numMinutes < 10 )
            toReturn += "0";
        toReturn += ( ( int )numMinutes ).ToString();

        toReturn += ":";
        if ( _timeLeft < 10 )
            toReturn += "0";
        toReturn += ( ( int )_timeLeft ).ToString();
        return toReturn;
    }

    /// <summary>
    /// 93600 is 1 day plus 7200 seconds, giving "1", the singular day text, a space, "02" and the
    /// plural hour text.
    /// </summary>
    static public string GetDH( long _timeLeft ) {
        string toReturn = string.Empty;
        
        long numDays = _timeLeft /( long )( DAY_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( DAY_TO_SECONDS );
        
        long numHours = _timeLeft / ( long )( HOUR_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( HOUR_TO_SECONDS );

        long numMinutes = _timeLeft / ( long )( MINUTE_TO_SECONDS );
        _timeLeft = _timeLeft % ( long )( MINUTE_TO_SECONDS );

        toReturn = ( ( int )numDays ).ToString();
        toReturn += TranslationsManager.Instance.get( ( numDays == 1 ) ? "TID_DAY_SINGULAR" : "TID_DAY_PLURAL" );
        toReturn += " ";

        if ( numHours < 10 )
            toReturn += "0";

        toReturn += ( ( int )numHours ).ToString();
        toReturn += TranslationsManager.Instance.get( ( numHours == 1 ) ? "TID_HOUR_SINGULAR" : "TID_HOUR_PLURAL" );
        return toReturn;
    }

    /// <summary>
    /// Counts from today's local midnight plus _amount days: 1 gives the seconds until the next
    /// midnight, and 0 gives a negative count of seconds since midnight.
    /// </summary>
    static public double getRemainingTimeForNextNaturalDay( int _amount = 1 ) {
        System.DateTime now = System.DateTime.Now;
        System.DateTime nextNaturalDay = new System.DateTime( now.Year, now.Month, now.Day, 0, 0, 0 );

        nextNaturalDay = nextNaturalDay.AddDays( _amount );

        return ( nextNaturalDay - now ).TotalSeconds;
    }

    /// <summary>
    /// On a Monday it targets next week's Monday, never today. Each _amount above 1 adds a further
    /// week; Wednesday with _amount 2 gives 5 + 7 = 12 days after today's midnight.
    /// </summary>
    static public double getRemainingTimeForNextMonday( int _amount = 1 ) {
        System.DateTime now = System.DateTime.Now;
        System.DateTime nextNaturalDay = new System.DateTime( now.Year, now.Month, now.Day, 0, 0, 0 );

        switch ( now.DayOfWeek ) {
            case System.DayOfWeek.Monday:
                nextNaturalDay = nextNaturalDay.AddDays( 7 );
                break;

            case System.DayOfWeek.Tuesday:
                nextNaturalDay = nextNaturalDay.AddDays( 6 );
                break;

            case System.DayOfWeek.Wednesday:
                nextNaturalDay = nextNaturalDay.AddDays( 5 );
                break;

            case System.DayOfWeek.Thursday:
                nextNaturalDay = nextNaturalDay.AddDays( 4 );

                break;
            case System.DayOfWeek.Friday:
                nextNaturalDay = nextNaturalDay.AddDays( 3 );
                break;

            case System.DayOfWeek.Saturday:
                nextNaturalDay = nextNaturalDay.AddDays( 2 );
                break;
            case System.DayOfWeek.Sunday:
                nextNaturalDay = nextNaturalDay.AddDays( 1 );
                break;
        }
        _amount--;
        nextNaturalDay = nextNaturalDay.AddDays( _amount * 7 );
        return ( nextNaturalDay - now ).TotalSeconds;
    }

    /// <summary>
    /// Starts from the first of the current month at midnight, so _amount 1 is the start of next
    /// month.
    /// </summary>
    static public double getRemainingTimeForNextFirstDayOfNextMonth( int _amount = 1 ) {
        System.DateTime now = System.DateTime.Now;
        System.DateTime nextNaturalDay = new System.DateTime( now.Year, now.Month, 1, 0, 0, 0 );

        nextNaturalDay = nextNaturalDay.AddMonths( _amount );

        return ( nextNaturalDay - now ).TotalSeconds;
    }

    /// <summary>
    /// Same value as NowDouble.
    /// </summary>
    static public double getTimeStamp() {
        System.DateTime now = System.DateTime.Now;
        return ( now - Epoch ).TotalSeconds;
    }

    /// <summary>
    /// Adds the seconds to the UTC Epoch and formats the result with no conversion to local time.
    /// </summary>
    static public string getTimeStampUtc( double _from )  {
        System.DateTime dayOfInterest = Epoch;
        dayOfInterest = dayOfInterest.AddSeconds( _from );
        return dayOfInterest.ToString( "yyyy-MM-dd HH:mm:ss" );
    }

    /// <summary>
    /// Written by setInitialMilliseconds; zero until then.
    /// </summary>
    private double mStartMilliseconds;
}
