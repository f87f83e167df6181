/*
 * Parses a text rule of the form "<spec>:<rest>" into an object that tests integers through
 * isValid. create splits on ':' and reads only the part before it. A spec containing ".." becomes
 * a RangeInterval built from one start limit and one end limit. A spec of digits only becomes a
 * RangeNumber that matches one value. Any other shape yields null. A RangeInterval accepts a
 * number only when both of its limits accept it.
 */
using System.Linq;
using Range = RangeInterval;

public abstract class IRange {

    /// <summary>
    /// Lazily caches the char.IsDigit delegate so __isAllDigits reuses one instance instead of
    /// converting the method group on every call.
    /// </summary>
    private static System.Func<char, bool> ir;
    public abstract bool isValid(int _number);

    private static bool __isAllDigits(string _s)
    {
        return _s.All(ir ?? (ir = char.IsDigit));
    }

	public static IRange create(string _range)
	{
		// Null input, a spec without exactly one ':' (so "5" and "5:a:b" both fail), a bracket
		// layout that does not fit, or a plain spec with non-digits all return null.
		if(_range == null)
		{
			return null;
		}

		string[] split = _range.Split(':');

		if(split.Length != 2)
		{
			return null;
		}
		bool hasRange = split[0].Contains(".."); //range contains ".." so has to be a numberInterval

        if (hasRange)
        {
            bool hasIniBracket = split[0].Contains("[");
            bool hasIniParenthesis = split[0].Contains("(");
            bool hasEndBracket = split[0].Contains("]");
            bool hasEndParenthesis = split[0].Contains(")");

            // Exactly one opening kind must appear: "[1..5]" passes, while "[(1..5]" or "1..5]"
            // fail because both or neither of '[' and '(' are present; the closing side follows
            // the same rule.
            bool hasIni = (hasIniBracket || hasIniParenthesis) && (hasIniBracket != hasIniParenthesis);
            bool hasEnd = (hasEndBracket || hasEndParenthesis) && (hasEndBracket != hasEndParenthesis);

            if (hasIni && hasEnd)
            {
                // IndexOf takes the first occurrence of each marker. The check below then requires
                // the opening marker, then "..", then the closing marker, in that order, or null
                // is returned.
                int indexIniBracket;
                if (hasIniBracket)
                {
                    indexIniBracket = split[0].IndexOf("[");
                }
                else
                {
                    indexIniBracket = split[0].IndexOf("(");
                }
                int indexEndBracket;
                if (hasEndBracket)
                {
                    indexEndBracket = split[0].IndexOf("]");
                }
                else
                {
                    indexEndBracket = split[0].IndexOf(")");
                }
                int indexDotDot = split[0].IndexOf("..");

                if (indexIniBracket < indexDotDot && indexDotDot < indexEndBracket)
                {
                    // Each number is the text strictly between the markers. For "[3..10)" the
                    // start is the text after '[' up to "..", giving 3, and the end is the text
                    // after ".." up to ')', giving 10. int.Parse accepts a sign, so "[-2..2]"
                    // works, but it throws on text such as "[a..5]".
                    int numberIni = int.Parse(split[0].Substring(indexIniBracket + 1, indexDotDot - indexIniBracket - 1));
                    int numberEnd = int.Parse(split[0].Substring(indexDotDot + 2, indexEndBracket - indexDotDot - 2));

                    // '[' and ']' make a limit inclusive and '(' and ')' make it exclusive, so
                    // "[3..10)" accepts 3 through 9.
                    RangeInterval.IIntervalLimit startingInterval;
                    if (hasIniBracket)
                    {
                        startingInterval = new RangeInterval.IIntervalLimitStartContaining(numberIni);
                    }
                    else
                    {
                        startingInterval = new RangeInterval.IIntervalLimitStartNoContaining(numberIni);
                    }

                    RangeInterval.IIntervalLimit endingInterval;
                    if (hasEndBracket)
                    {
                        endingInterval = new RangeInterval.IIntervalLimitEndContaining(numberEnd);
                    }
                    else
                    {
                        endingInterval = new RangeInterval.IIntervalLimitEndNoContaining(numberEnd);
                    }

                    return new RangeInterval(startingInterval, endingInterval);
                }
            }
        }
        else
        {
            // Only digit characters pass, so a sign is rejected here: "7:x" gives a RangeNumber
            // matching only 7, while "-7:x" gives null.
            bool isFormatCorrect = __isAllDigits(split[0]);
            if (isFormatCorrect)
            {
                return new RangeNumber(int.Parse(split[0]));
            }
		}
		return null;
	}
}

public class RangeInterval : IRange
{
    private IIntervalLimit mStartLimit;
    private IIntervalLimit mEndLimit;


    public RangeInterval(IIntervalLimit _startingInterval, IIntervalLimit _endingInterval)
    {
        mStartLimit = _startingInterval;
        mEndLimit = _endingInterval;
    }

    public override bool isValid(int _number)
    {
        // An interval missing either limit rejects every number.
        if (mStartLimit != null && mEndLimit != null)
        {
            return (mStartLimit.isValid(_number)) && (mEndLimit.isValid(_number));
        }
        return false;
    }

    /// <summary>
    /// One side of an interval, holding its bound; each subclass compares the candidate against
    /// mNumber with &gt;=, &gt;, &lt;= or &lt;.
    /// </summary>
    public abstract class IIntervalLimit
    {
        protected int mNumber;
        public abstract bool isValid(int _number);

        public IIntervalLimit(int _number)
        {
            mNumber = _number;
        }
    }
    public class IIntervalLimitStartContaining : IIntervalLimit
    {
        public IIntervalLimitStartContaining(int _number) : base(_number)
        { }
        public override bool isValid(int _number)
        {
            return _number >= mNumber;
        }
    }
    public class IIntervalLimitStartNoContaining : IIntervalLimit
    {
        public IIntervalLimitStartNoContaining(int _number) : base(_number)
        { }
        public override bool isValid(int _number)
        {
            return _number > mNumber;
        }
    }
    public class IIntervalLimitEndContaining : IIntervalLimit
    {
        public IIntervalLimitEndContaining(int _number) : base(_number)
        { }
        public override bool isValid(int _number)
        {
            return _number <= mNumber;
        }
    }
    public class IIntervalLimitEndNoContaining : IIntervalLimit
    {
        public IIntervalLimitEndNoContaining(int _number) : base(_number)
        { }
        public override bool isValid(int _number)
        {
            return _number < mNumber;
        }
    }
}

public class RangeNumber : IRange
{
    private int mNumber;
    
    public RangeNumber(int _number)
    {
        mNumber = _number;
    }

    public override bool isValid(int _number)
    {
        return (mNumber == _number);
    }
}
