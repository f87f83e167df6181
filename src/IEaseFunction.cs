/*
 * Easing curves that map elapsed time _time within a duration _total to an interpolation value,
 * working on the ratio r = _time/_total. Most run from 0 at r = 0 to 1 at r = 1, while the sine
 * and cosine variants near the end oscillate instead. Each subclass implements getValue and
 * reports its eType. create maps an eType to a new instance, and getRandomEaseFunction picks a
 * type. The instances hold no fields, so one instance serves any duration.
 */
using UnityEngine;

public abstract class IEaseFunction
{
	/// <summary>
	/// Types the get the value for any kind of interpolation.
	/// </summary>
	/// @return <c>the value</c>.
	/// <param name="_time">T_.</param>
	/// <param name="_total">Total time.</param>
	public abstract float getValue(float _time, float _total);

	///<summary> Returns the type of the E,</summary> 
	/// @return the m type.
	public abstract eType Type{get;}
	
	/// <summary>
	/// Gets a random ease function.
	/// </summary>
	/// @return The random ease function.
	public static eType getRandomEaseFunction()
	{
		// Random.Range with int arguments excludes the maximum, so this returns only E_ACCEL_BREAK
		// through E_SINE_IN_OUT. E_SINE_OUT and every type after it are never chosen.
		return (eType)Random.Range(0,(int)eType.E_SINE_OUT);
	}
	
	///<summary> Create an interpolation with _type from eType.</summary> 
	/// @return the static create
	/// <param name="_type">Type.</param>
	public static IEaseFunction create(eType _type)
	{
		// Each case builds a new instance. E_UNKNOWN and any value outside the enum fall through
		// to null, so callers must check the result.
		switch(_type)
		{
		case eType.E_ACCEL_BREAK	: return new EaseFunctionAccelBreak();
		case eType.E_LINEAL			: return new EaseFunctionLineal();
		case eType.E_BACK_IN		: return new EaseFunctionBackIn();
		case eType.E_BACK_IN_OUT	: return new EaseFunctionBackInOut();
		case eType.E_BACK_OUT		: return new EaseFunctionBackOut();
		case eType.E_CIRC_IN		: return new EaseFunctionCircIn();
		case eType.E_CIRC_IN_OUT	: return new EaseFunctionCircInOut();
		case eType.E_CIRC_OUT		: return new EaseFunctionCircOut();
		case eType.E_CUBIC_IN		: return new EaseFunctionCubicIn();
		case eType.E_CUBIC_IN_OUT	: return new EaseFunctionCubicInOut();
		case eType.E_CUBIC_OUT		: return new EaseFunctionCubicOut();
		case eType.E_BOUNCE_IN		: return new EaseFunctionBounceIn();
		case eType.E_BOUNCE_IN_OUT	: return new EaseFunctionBounceInOut();
		case eType.E_BOUNCE_OUT		: return new EaseFunctionBounceOut();
		case eType.E_ELASTIC_IN		: return new EaseFunctionElasticIn();
		case eType.E_ELASTIC_IN_OUT	: return new EaseFunctionElasticInOut();
		case eType.E_ELASTIC_OUT	: return new EaseFunctionElasticOut();
		case eType.E_EXPO_IN		: return new EaseFunctionExpoIn();
		case eType.E_EXPO_IN_OUT	: return new EaseFunctionExpoInOut();
		case eType.E_EXPO_OUT		: return new EaseFunctionExpoOut();
		case eType.E_QUAD_IN		: return new EaseFunctionQuadIn();
		case eType.E_QUAD_IN_OUT	: return new EaseFunctionQuadInOut();
		case eType.E_QUAD_OUT		: return new EaseFunctionQuadOut();
		case eType.E_QUART_IN		: return new EaseFunctionQuartIn();
		case eType.E_QUART_IN_OUT	: return new EaseFunctionQuartInOut();
		case eType.E_QUART_OUT		: return new EaseFunctionQuartOut();
		case eType.E_QUINT_IN		: return new EaseFunctionQuintIn();
		case eType.E_QUINT_IN_OUT	: return new EaseFunctionQuintInOut();
		case eType.E_QUINT_OUT		: return new EaseFunctionQuintOut();
		case eType.E_SINE_IN		: return new EaseFunctionSineIn();
		case eType.E_SINE_IN_OUT	: return new EaseFunctionSineInOut();
		case eType.E_SINE_OUT		: return new EaseFunctionSineOut();		
		case eType.E_SIN_2_PI	    : return new EaseFunctionSin2Pi();		
		case eType.E_SIN_3_PI_4	    : return new EaseFunctionSin3Pi4();
		case eType.E_SIN_4_PI	    : return new EaseFunctionSin4Pi();			
		case eType.E_SIN_PI	        : return new EaseFunctionSinPi();
		case eType.E_SIN_PI_2       : return new EaseFunctionSinPi2();
		case eType.E_SIN_PI_2_PI_2  : return new EaseFunctionSinPi2Pi2();
		case eType.E_COS_2_PI	    : return new EaseFunctionCos2Pi();	
		case eType.E_ABS_SIN_2_PI	: return new EaseFunctionAbsSin2Pi();
		case eType.E_ONE_MINUS_ABS_SIN_2_PI	: return new EaseFunctionOneMinusAbsSin2Pi();
		}

		return null;
	}

	/// <summary>
	/// Enum Type.
	/// </summary>
	public enum eType
	{
		/// <summary>
		/// getRandomEaseFunction uses the integer order up to E_SINE_OUT, so inserting or
		/// reordering members changes which types it can return.
		/// </summary>
		E_ACCEL_BREAK = 0,   
		E_LINEAL = 1,   		// vel constante
		E_BACK_IN,			// <
		E_BACK_IN_OUT,		// < >
		E_BACK_OUT,			// >
		E_CIRC_IN,
		E_CIRC_IN_OUT,
		E_CIRC_OUT,
		E_CUBIC_IN,
		E_CUBIC_IN_OUT,
		E_CUBIC_OUT,
		E_BOUNCE_IN,
		E_BOUNCE_IN_OUT,
		E_BOUNCE_OUT,
		E_ELASTIC_IN,
		E_ELASTIC_IN_OUT,
		E_ELASTIC_OUT,
		E_EXPO_IN,
		E_EXPO_IN_OUT,
		E_EXPO_OUT,
		E_QUAD_IN,
		E_QUAD_IN_OUT,
		E_QUAD_OUT,
		E_QUART_IN,
		E_QUART_IN_OUT,
		E_QUART_OUT,
		E_QUINT_IN,
		E_QUINT_IN_OUT,
		E_QUINT_OUT,
		E_SINE_IN,
		E_SINE_IN_OUT,
		E_SINE_OUT,
		E_SIN_2_PI,
        E_SIN_3_PI_4,
        E_SIN_4_PI,
        E_SIN_PI,
        E_SIN_PI_2,
        E_SIN_PI_2_PI_2,
        E_COS_2_PI,
		E_ABS_SIN_2_PI,
		E_ONE_MINUS_ABS_SIN_2_PI,

		/// <summary>
		/// create has no case for this value and returns null for it.
		/// </summary>
		E_UNKNOWN	     
	}
}

public class EaseFunctionAccelBreak : IEaseFunction
{
	public EaseFunctionAccelBreak():base(){}
	public override float getValue(float _time, float _total)
	{
		float tRes = _time / _total;
		// Shifts a sine by -PI/2 and rescales it from -1..1 to 0..1. r = 0 gives 0, r = 0.5 gives
		// 0.5 and r = 1 gives 1, with the curve slow at both ends.
		return (Mathf.Sin (tRes * Mathf.PI - Mathf.PI / 2f) + 1f) * 0.5f;
	}

	public override eType Type
	{
		get
		{
			return eType.E_ACCEL_BREAK;
		}
	}
}

public class EaseFunctionLineal : IEaseFunction
{
	public EaseFunctionLineal():base(){}
	public override float getValue(float _time, float _total)
	{
		// r = 3/4 gives 0.75; times past _total give values above 1.
		return ((_time) / (_total));
	}
	public override eType Type
	{
		get
		{
			return eType.E_LINEAL;
		}
	}
}
// cuadratica ---------------------------------
public class EaseFunctionBackIn : IEaseFunction
{
	public EaseFunctionBackIn():base(){}
	public override float getValue(float _time, float _total)
	{
		float tOffset = 1.70158f;
		var tRes = (_time /= _total);
		// _time is divided in place, so tRes and _time both hold r. The result r*r*((tOffset+1)*r
		// - tOffset) dips below 0 early: r = 0.25 gives about -0.064. It reaches exactly 1 at r =
		// 1.
		return 1f * tRes * _time * ((tOffset + 1f) * _time - tOffset);
	}

	public override eType Type
	{
		get
		{
			return eType.E_BACK_IN;
		}
	}
}

public class EaseFunctionBackInOut : IEaseFunction
{
	public EaseFunctionBackInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		float tOffset = 1.70158f;
		// _time becomes the ratio counted in half durations, 0 to 2; values below 1 are the first
		// half.
		if ((_time /= _total * 0.5f) < 1f)
		{
			// The compound assignment scales tOffset by 1.525 first, and the later tOffset read
			// uses the scaled value. At _time 1 this gives 0.5*(3.5949-2.5949) = 0.5.
			return 1f * 1f / 2f * (_time * _time * (((tOffset *= (1.525f)) + 1f) * _time - tOffset));
		}
		var tRes = (_time -= 2f);
		// The second half shifts _time to -1..0, so at the end the product is 0 and 0.5*(0+2)
		// gives 1.
		return 1f * 1f / 2f * (tRes * _time * (((tOffset *= (1.525f)) + 1f) * _time + tOffset) + 2f);
	}

	public override eType Type
	{
		get
		{
			return eType.E_BACK_IN_OUT;
		}
	}
}

public class EaseFunctionBackOut : IEaseFunction
{
	public EaseFunctionBackOut():base(){}
	public override float getValue(float _time, float _total)
	{
		float tOffset = 1.70158f;
		// Shifts r to r-1 in -1..0. r = 0.75 gives about 1.064, an overshoot above 1. At r = 1 the
		// product vanishes, leaving exactly 1.
		var tRes = _time / _total - 1f;
		_time = tRes;
		return 1f * (tRes * _time * ((tOffset + 1f) * _time + tOffset) + 1f);
	}
	public override eType Type
	{
		get
		{
			return eType.E_BACK_OUT;
		}
	}
}

//circunferencias ----------------------------------------
public class EaseFunctionCircIn : IEaseFunction
{
	public EaseFunctionCircIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		// Quarter circle: r = 0.5 gives 1 - sqrt(0.75), about 0.134. r must stay within 0..1, or
		// Mathf.Sqrt receives a negative argument.
		return 1f - Mathf.Sqrt (1f - _time * _time);
	}

	public override eType Type
	{
		get
		{
			return eType.E_CIRC_IN;
		}
	}
}

public class EaseFunctionCircInOut : IEaseFunction
{
	public EaseFunctionCircInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// Both branches meet at _time 1: the first gives -0.5*(0-1) and the second gives
		// 0.5*(0+1), each 0.5.
		_time /= _total*0.5f;
		if(_time < 1)
			return -0.5f * (Mathf.Sqrt(1 - _time * _time) -1);
		_time-=2;
		return 0.5f *(Mathf.Sqrt(1-_time*_time)+1);
	}

	public override eType Type
	{
		get
		{
			return eType.E_CIRC_IN_OUT;
		}
	}
}

public class EaseFunctionCircOut : IEaseFunction
{
	public EaseFunctionCircOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		// Mirrors CircIn: r = 0.5 becomes -0.5, giving sqrt(0.75), about 0.866.
		_time--;
		return Mathf.Sqrt(1.0f-_time*_time);
	}

	public override eType Type
	{
		get
		{
			return eType.E_CIRC_OUT;
		}
	}
}

//cubicas ------------------------------------
public class EaseFunctionCubicIn : IEaseFunction
{
	public EaseFunctionCubicIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		return _time * _time * _time;
	}

	public override eType Type
	{
		get
		{
			return eType.E_CUBIC_IN;
		}
	}
}

public class EaseFunctionCubicInOut : IEaseFunction
{
	public EaseFunctionCubicInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total*0.5f;
		if(_time < 1)
			return 0.5f*_time*_time*_time;
		_time-=2;
		return 0.5f*(_time*_time*_time + 2);
	}

	public override eType Type
	{
		get
		{
			return eType.E_CUBIC_IN_OUT;
		}
	}
}

public class EaseFunctionCubicOut : IEaseFunction
{
	public EaseFunctionCubicOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		_time-=1;
		// r = 0.5 gives 1 + (-0.5)^3 = 0.875.
		return 1+_time*_time*_time;
	}

	public override eType Type
	{
		get
		{
			return eType.E_CUBIC_OUT;
		}
	}
}

//elastic functions-----------------------
public class EaseFunctionElasticIn : IEaseFunction
{
	public EaseFunctionElasticIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		// Here the period p and offset a scale with _total, and _time*_total converts the shifted
		// ratio back into time units.
		float p = _total * 0.3f;
		float s = 1;
		float a = p * 0.25f;
		// _time -= 1 updates _time, so the sine on the next line sees r-1. The envelope is 1 at r
		// = 1 and about 0.001 at r = 0.
		float pow2 = s*Mathf.Pow(2, 10*(_time-=1));
		// At r = 1 the sine argument is -a*2PI/p = -PI/2, so the result is exactly 1.
		return -(pow2 * Mathf.Sin((_time * _total-a) * (2*Mathf.PI) / p ));
	}

	public override eType Type
	{
		get
		{
			return eType.E_ELASTIC_IN;
		}
	}
}

public class EaseFunctionElasticInOut : IEaseFunction
{
	public EaseFunctionElasticInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= (_total*0.5f);
		float p = _total * 0.45000002f;
		float s = 1.0f;
		float a = p * 0.25f;
		if(_time<1)
		{
			// --_time shifts the half-duration ratio to -1..0 before both the power and the sine
			// use it.
			float pow2 = s*Mathf.Pow(2, 10*--_time);
			return -0.5f * (pow2 * Mathf.Sin( (_time * _total - a * 1)* (2*Mathf.PI) / p ));
		}
		// The second half shifts to 0..1, where the shrinking envelope 2^(-10t) makes the result
		// approach 1.
		float pow = s*Mathf.Pow(2, -10*-- _time);
		return pow * Mathf.Sin( (_time *_total-a * 1)* (2*Mathf.PI) / p ) * 0.5f + 1;
	}
	public override eType Type
	{
		get
		{
			return eType.E_ELASTIC_IN_OUT;
		}
	}
}

public class EaseFunctionElasticOut : IEaseFunction
{
	public EaseFunctionElasticOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// The endpoints return exactly 0 and 1. The second test also stores r in _time for the
		// formula below.
		if (_time == 0) return 0;
		if ((_time=_time/_total) == 1) return 1;		
		
		// p and a are fixed in ratio units, so the number of oscillations does not depend on
		// _total.
		float p=0.3f;
		float s = 1;
		float a = p*0.25f;
		return (s*Mathf.Pow(2,-10*_time) * Mathf.Sin( (_time-a)*(2*Mathf.PI)/p ) + 1);
	}

	public override eType Type
	{
		get
		{
			return eType.E_ELASTIC_OUT;
		}
	}
}

//exponential functions-----------------------------
public class EaseFunctionExpoIn : IEaseFunction
{
	public EaseFunctionExpoIn():base(){}
	public override float getValue(float _time, float _total)
	{
		// r = 0 gives 2^-10, about 0.001, not 0; r = 1 gives 1.
		return (Mathf.Pow(2, 10 * (_time / _total - 1)));
	}

	public override eType Type
	{
		get
		{
			return eType.E_EXPO_IN;
		}
	}
}

public class EaseFunctionExpoInOut : IEaseFunction
{
	public EaseFunctionExpoInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// Both branches meet at _time 1: 0.5*2^0 and 0.5*(-2^0+2) are each 0.5.
		_time /= _total / 2;
		if(_time < 1)
			return 0.5f * Mathf.Pow(2, 10 * (_time  - 1));
		--_time;
		return 0.5f *(-Mathf.Pow(2, -10 * _time) + 2);
	}
	public override eType Type
	{
		get
		{
			return eType.E_EXPO_IN_OUT;
		}
	}
}

public class EaseFunctionExpoOut : IEaseFunction
{
	public EaseFunctionExpoOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// When _time equals _total the result is exactly 1, instead of the 1 - 2^-10 the formula
		// would give.
		return 1 - ((_time==_total) ? 0 : Mathf.Pow(2, -10 * (_time / _total)));
	}

	public override eType Type
	{
		get
		{
			return eType.E_EXPO_OUT;
		}
	}
}

//quadratic functions-----------------------------
public class EaseFunctionQuadIn : IEaseFunction
{
	public EaseFunctionQuadIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		return _time * _time;
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUAD_IN;
		}
	}
}

public class EaseFunctionQuadInOut : IEaseFunction
{
	public EaseFunctionQuadInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total / 2;
		if(_time < 1)
			return ((0.5f) * _time) * (_time);		
		--_time;
		// After --_time the second half spans 0..1, and -0.5*(t(t-2)-1) rises from 0.5 at t = 0 to
		// 1 at t = 1.
		return -0.5f * ((_time) * (_time - 2) - 1);
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUAD_IN_OUT;
		}
	}
}

public class EaseFunctionQuadOut : IEaseFunction
{
	public EaseFunctionQuadOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		// (2-r)*r equals 1-(1-r)^2; r = 0.5 gives 0.75.
		return (2-_time) * _time;
	}

	public override eType Type
	{
		get
		{
			return eType.E_QUAD_OUT;
		}
	}
}

//quart functions---------------------------
public class EaseFunctionQuartIn : IEaseFunction
{
	public EaseFunctionQuartIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		return _time * _time * _time * _time;
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUART_IN;
		}
	}
}

public class EaseFunctionQuartInOut : IEaseFunction
{
	public EaseFunctionQuartInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total * 0.5f;
		if(_time < 1)
			return 0.5f * _time * _time * _time * _time;
		_time-=2;
		// The second half spans -1..0, and -0.5*(t^4-2) gives 0.5 at t = -1 and 1 at t = 0.
		return -0.5f * (_time * _time * _time * _time - 2);
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUART_IN_OUT;
		}
	}
}

public class EaseFunctionQuartOut : IEaseFunction
{
	public EaseFunctionQuartOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		_time-=1;
		// r = 0.5 gives 1 - 0.0625 = 0.9375.
		return 1-_time*_time*_time*_time;
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUART_OUT;
		}
	}
}

//quint functions
public class EaseFunctionQuintIn : IEaseFunction
{
	public EaseFunctionQuintIn():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		return _time * _time * _time * _time * _time;
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUINT_IN;
		}
	}
}

public class EaseFunctionQuintInOut : IEaseFunction
{
	public EaseFunctionQuintInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total * 0.5f;
		if(_time < 1)
			return 0.5f * _time * _time * _time * _time * _time;
		_time -= 2;
		// The odd power keeps the sign of t in -1..0, so adding 2 gives a range of 0.5..1.
		return 0.5f * (_time * _time * _time * _time * _time + 2);
	}
	public override eType Type
	{
		get
		{
			return eType.E_QUINT_IN_OUT;
		}
	}
}

public class EaseFunctionQuintOut : IEaseFunction
{
	public EaseFunctionQuintOut():base(){}
	public override float getValue(float _time, float _total)
	{
		_time /= _total;
		_time -= 1;
		// r = 0.5 gives 1 - 0.03125 = 0.96875.
		return 1 + _time * _time * _time * _time * _time;
	}

	public override eType Type
	{
		get
		{
			return eType.E_QUINT_OUT;
		}
	}
}

//sine functions-------------------
public class EaseFunctionSineIn : IEaseFunction
{
	public EaseFunctionSineIn():base(){}
	public override float getValue(float _time, float _total)
	{
		// Quarter cosine: r = 0.5 gives 1 - cos(PI/4), about 0.293.
		return 1.0f - Mathf.Cos( (_time/_total) * (Mathf.PI/2));
	}
	public override eType Type
	{
		get
		{
			return eType.E_SINE_IN;
		}
	}
}

public class EaseFunctionSineInOut : IEaseFunction
{
	public EaseFunctionSineInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// Half a cosine over the whole duration: 0 at the start, 0.5 at the middle, 1 at the end.
		return -0.5f * (Mathf.Cos((Mathf.PI*_time)/_total) - 1);
	}
	public override eType Type
	{
		get
		{
			return eType.E_SINE_IN_OUT;
		}
	}
}
public class EaseFunctionSineOut : IEaseFunction
{
	public EaseFunctionSineOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// r = 0.5 gives sin(PI/4), about 0.707; fast at the start and flat at the end.
		return Mathf.Sin( (_time/_total) * (Mathf.PI/2));
	}
	public override eType Type
	{
		get
		{
			return eType.E_SINE_OUT;
		}
	}
}

public class EaseFunctionCos2Pi : IEaseFunction
{
	public EaseFunctionCos2Pi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// One full cosine cycle: 1 at both ends and -1 at the midpoint, so this does not go from 0
		// to 1.
		return Mathf.Cos( div*2f*Mathf.PI );
	}
	public override eType Type
	{
		get
		{
			return eType.E_COS_2_PI;
		}
	}
}

public class EaseFunctionSin2Pi : IEaseFunction
{
	public EaseFunctionSin2Pi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// One full sine cycle: 1 at r = 0.25, -1 at r = 0.75, and back to 0 at the end.
		return Mathf.Sin( div*2f*Mathf.PI );
	}
	public override eType Type
	{
		get
		{
			return eType.E_SIN_2_PI;
		}
	}
}

public class EaseFunctionSin3Pi4 : IEaseFunction
{
	public EaseFunctionSin3Pi4():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// Multiplies by 3*PI, one and a half cycles, ending at sin(3PI), which is 0.
		return Mathf.Sin( div*3f*Mathf.PI );
	}
	public override eType Type
	{
		get
		{
			return eType.E_SIN_3_PI_4;
		}
	}
}

public class EaseFunctionSin4Pi : IEaseFunction
{
	public EaseFunctionSin4Pi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// Two full sine cycles, returning to 0 at the midpoint and at the end.
		return Mathf.Sin( div*4f*Mathf.PI );
	}
	public override eType Type
	{
		get
		{
			return eType.E_SIN_4_PI;
		}
	}
}

public class EaseFunctionSinPi : IEaseFunction
{
	public EaseFunctionSinPi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// Half a sine cycle: 0 at both ends and 1 at the midpoint.
		return Mathf.Sin( div*3.1415927f );
	}
	public override eType Type
	{
		get
		{
			return eType.E_SIN_PI;
		}
	}
}

public class EaseFunctionSinPi2 : IEaseFunction
{
	public EaseFunctionSinPi2():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// Quarter sine: the same curve as EaseFunctionSineOut, from 0 to 1.
		return Mathf.Sin( div*0.5f*Mathf.PI);
	}
	public override eType Type
	{
		 get
		{
			return eType.E_SIN_PI_2;
		}
	}
}

public class EaseFunctionSinPi2Pi2 : IEaseFunction
{
	public EaseFunctionSinPi2Pi2():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// Starts at sin(PI/2) = 1 and falls to sin(PI) = 0, a decay from 1 to 0.
		return Mathf.Sin( (Mathf.PI/2f)*(div+1f));
	}
	public override eType Type
	{
		get
		{
			return eType.E_SIN_PI_2_PI_2;
		}
	}
}

public class EaseFunctionOneMinusAbsSin2Pi : IEaseFunction
{
	public EaseFunctionOneMinusAbsSin2Pi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;
		// 1 at the start, middle and end, and 0 at r = 0.25 and 0.75.
		return 1f-Mathf.Abs( Mathf.Sin( div*2f*Mathf.PI ) );
	}
	public override eType Type
	{
		get
		{
			return eType.E_ONE_MINUS_ABS_SIN_2_PI;
		}
	}
}

public class EaseFunctionAbsSin2Pi : IEaseFunction
{
	public EaseFunctionAbsSin2Pi():base(){}
	public override float getValue(float _time, float _total)
	{
		float div = _time/_total;

		// Two humps of height 1 per duration, never negative.
		return Mathf.Abs(Mathf.Sin(div*2f*Mathf.PI));
	}
	public override eType Type
	{
		get
		{
			return eType.E_ABS_SIN_2_PI;
		}
	}
}

//bouncy functions---------------------------
public class EaseFunctionBounceIn : IEaseFunction
{
	public EaseFunctionBounceIn():base(){}
	public override float getValue(float _time, float _total)
	{
		// Reverses both the time and the value of BounceOut: r = 0 feeds BounceOut the full time,
		// giving 1 - 1 = 0. A new BounceOut is allocated on every call.
		return 1.0f - new EaseFunctionBounceOut().getValue(_total - _time, _total);
	}
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_IN;
		}
	}
}

public class EaseFunctionBounceInOut : IEaseFunction
{
	public EaseFunctionBounceInOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// Each half runs a whole curve in half the time. _time*2 maps the first half onto BounceIn
		// over 0.._total, and _time*2-_total maps the second half onto BounceOut. Both halves meet
		// at 0.5.
		if(_time < 0.5f * _total)
			return 0.5f * new EaseFunctionBounceIn().getValue(_time *2, _total);
		return 0.5f * new EaseFunctionBounceOut().getValue(_time * 2 - _total, _total) + 0.5f;
	}
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_IN_OUT;
		}
	}
}

public class EaseFunctionBounceOut : IEaseFunction
{
	public EaseFunctionBounceOut():base(){}
	public override float getValue(float _time, float _total)
	{
		// Four parabolic arcs split at 1, 2 and 2.5 out of 2.75. Since 2.75^2 = 7.5625, the first
		// arc reaches exactly 1 at r = 1/2.75.
		_time /= _total;
		if ((_time) < (1 / 2.75f)) {
			return (7.5625f * _time * _time);
		} else if (_time < (2f / 2.75f)) {
			// Each later arc is centred on its segment, so the arcs bottom out at 0.75, 0.9375 and
			// 0.984375. The final arc reaches 1 at r = 1.
			return (7.5625f * (_time -= (1.5f / 2.75f)) * _time + 0.75f);
		} else if (_time < (2.5 / 2.75)) {
			return (7.5625f * (_time -= (2.25f / 2.75f)) * _time + 0.9375f);
		} else {
			return (7.5625f * (_time -= (2.625f / 2.75f)) * _time + 0.984375f);
		}
	}
	public override eType Type
	{
		get
		{
			return eType.E_BOUNCE_OUT;
		}
	}
}
