/*
 * Implements easing curves that map elapsed time over a total duration to a progress value, which
 * is mostly 0 at the start and 1 at the end. Each class reports its curve kind through Type and
 * computes getValue from the ratio _time/_total. The bounce variants share
 * EaseFunctionBounceHelper, and their in and in-out forms are built by mirroring time around the
 * total.
 */
using System;
using UnityEngine;

public class EaseFunctionAbsSin2Pi : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_ABS_SIN_2_PI;
		}
	}
	public override float getValue (float _time, float _total)
	{
		float tRes = _time / _total;
		// One full sine period over the duration, folded to be positive: 1 at a quarter and at
		// three quarters, and 0 at the start, the middle and the end.
		return Mathf.Abs (Mathf.Sin (tRes * 2f * Mathf.PI));
	}
}

public class EaseFunctionAccelBreak : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_ACCEL_BREAK;
		}
	}
	public override float getValue (float _time, float _total)
	{
		float tRes = _time / _total;
		// A shifted sine: t = 0 gives (sin(-π/2) + 1)/2 = 0, t = 0.5 gives 0.5 and t = 1 gives 1,
		// so the curve is slow at both ends.
		return (Mathf.Sin (tRes * Mathf.PI - Mathf.PI / 2f) + 1f) * 0.5f;
	}
}

public class EaseFunctionBackIn : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BACK_IN;
		}
	}
	public override float getValue (float _time, float _total)
	{
		// 1.70158 sets the dip below zero: t = 0.5 gives 0.25 × (1.35079 - 1.70158) ≈ -0.0877.
		float tOffset = 1.70158f;
		var tRes = (_time /= _total);
		return 1f * tRes * _time * ((tOffset + 1f) * _time - tOffset);
	}
}

public class EaseFunctionBackInOut : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BACK_IN_OUT;
		}
	}
	public override float getValue (float _time, float _total)
	{
		float tOffset = 1.70158f;
		// Dividing by half the duration makes values below 1 the first half. The offset is scaled
		// by 1.525 for the in-out overshoot.
		if ((_time /= _total * 0.5f) < 1f)
		{
			return 1f * 1f / 2f * (_time * _time * (((tOffset *= (1.525f)) + 1f) * _time - tOffset));
		}
		// Shifts the second half into -1..0, so the end gives (0 + 2)/2 = 1.
		var tRes = (_time -= 2f);
		return 1f * 1f / 2f * (tRes * _time * (((tOffset *= (1.525f)) + 1f) * _time + tOffset) + 2f);
	}
}

public class EaseFunctionBackOut : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BACK_OUT;
		}
	}
	public override float getValue (float _time, float _total)
	{
		float tOffset = 1.70158f;
		// The ratio runs from -1 to 0. Midway, t = 0.5 overshoots to about 1.0877, and the end
		// returns exactly 1.
		var tRes = _time / _total - 1f;
		_time = tRes;
		return 1f * (tRes * _time * ((tOffset + 1f) * _time + tOffset) + 1f);
	}
}

public class EaseFunctionBounceHelper
{

	public static float bounce (float _time, float _total)
	{
		float tRes = 0.0f;
		// Four parabolic arcs split at 1/2.75, 2/2.75 and 2.5/2.75. Each later arc is recentered
		// and lifted to 0.75, 0.9375 and 0.984375, so the bounces shrink toward 1.
		if ((_time /= _total) < (1f / 2.75f))
		{
			tRes = 1f * (7.5625f * _time * _time);
		}
		else if (_time < (2f / 2.75f))
		{
			var tTime = (_time -= (1.5f / 2.75f));
			tRes = 1f * (7.5625f * tTime * _time + 0.75f);
		}
		else if (_time < (2.5f / 2.75f))
		{
			var tTime = (_time -= (2.25f / 2.75f));
			tRes = 1f * (7.5625f * tTime * _time + 0.9375f);
		}
		else
		{
			var tTime = (_time -= (2.625f / 2.75f));
			tRes = 1f * (7.5625f * tTime * _time + 0.984375f);
		}
		return tRes;
	}
}

public class EaseFunctionBounceIn : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_IN;
		}
	}
	public override float getValue (float _time, float _total)
	{
		// Running bounce backward and subtracting it from 1 mirrors bounce-out, which moves the
		// bounces to the start.
		var tTime = _total - _time;
		return 1f - EaseFunctionBounceHelper.bounce (tTime, _total);
	}
}

public class EaseFunctionBounceInOut : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_IN_OUT;
		}
	}
	public override float getValue (float _time, float _total)
	{
		if (_time < _total * 0.5f)
		{
			// Doubling time plays a full bounce within each half; the result is then halved, and
			// the second half is offset by 0.5.
			_time *= 2f;
			var tTime = _total - _time;
			return (1f - EaseFunctionBounceHelper.bounce (tTime, _total)) * 0.5f;
		}
		else
		{
			_time = _time * 2f - _total;
			return EaseFunctionBounceHelper.bounce (_time, _total) * 0.5f + 0.5f;
		}
	}
}

public class EaseFunctionBounceOut : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_OUT;
		}
	}
	public override float getValue (float _time, float _total)
	{
		return EaseFunctionBounceHelper.bounce (_time, _total);
	}
}

public class EaseFunctionCircIn : IEaseFunction
{
	public override eType Type
	{
		get
		{
			return eType.E_CIRC_IN;
		}
	}
	public override float getValue (float _time, float _total)
	{
		_time /= _total;
		// A quarter-circle curve: ratio 0.6 gives 1 - sqrt(0.64) = 0.2.
		return 1f - Mathf.Sqrt (1f - _time * _time);
	}
}
