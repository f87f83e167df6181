/*
 * Maps elapsed time t over duration d to an easing value, using the formula chosen by the stored
 * type. Get normalises t by d, or by d/2 for the curves split into two halves, and then evaluates
 * that formula. Most curves run from 0 to 1, the back and elastic ones overshoot, and the periodic
 * sine and cosine ones oscillate. The type is set in the constructor or later with SetType, and
 * Get reads it on every call.
 */
using UnityEngine;

public class CustomEase {
    public enum EaseType {
        linear_01,
        quadIn_01,
        quadOut_01,
        quadInOut_01,
        cubicIn_01,
        cubicOut_01,
        cubicInOut_01,
        quartIn_01,
        quartOut_01,
        quartInOut_01,
        quintIn_01,
        quintOut_01,
        quintInOut_01,
        expoIn_01,
        expoOut_01,
        expoInOut_01,
        sineIn_01,
        sineOut_01,
        sineInOut_01,
        circIn_01,
        circOut_01,
        circInOut_01,
        backIn_01,
        backOut_01,
        backInOut_01,
        bounceIn_01,
        bounceOut_01,
        bounceInOut_01,
        bounceOut_02,
        elasticIn_01,
        elasticOut_01,
        elasticInOut_01,

        sinPi2_01,
        acelBreak_01,
        cos2Pi_11,
        sin2Pi_00,
        sinPi_00,
        sinPi_01,
        sinPi2Pi_10,
        sin4Pi_00,
        sin3Pi4_00
    };

    EaseType type;

    public CustomEase(EaseType myType = EaseType.linear_01) {
        type = myType;
    }

    public EaseType GetEaseType() {
        return type;
    }

    public void SetType(EaseType myType) {
        type = myType;
    }

    public float Get(float t, float d) {
        // A non-positive d returns 1 before any division, so a zero duration counts as finished. t
        // is clamped only from above, so a negative t passes through and can give values outside
        // the curve's usual range.
        if (d <= 0) {
            return 1;
        }
        if (t >= d) {
            t = d;
        }

        switch (type) {
            case EaseType.linear_01: {
                    return (t / d);
                }
            case EaseType.sin2Pi_00: {
                    float newTime = t / d;
                    // One full sine cycle over the duration: 0 at the start, 1 at a quarter, 0 at
                    // half and 0 again at the end.
                    return ((float) Mathf.Sin(newTime *2 * Mathf.PI));
                }
            case EaseType.sinPi_00: {
                    float newTime = t / d;
                    return ((float)Mathf.Sin(newTime * Mathf.PI));
                }
            case EaseType.sinPi_01: {
                    float newTime = t / d;
                    // Only 0.65 of a half cycle is covered, so the value ends at sin(0.65π) ≈
                    // 0.891 rather than 1.
                    return ((float)Mathf.Sin(newTime * Mathf.PI * 0.65f));
                }
            case EaseType.sinPi2Pi_10: {
                    float newTime = t / d;
                    // Equal to cos(π·u/2) for u = t/d, so it starts at 1 and falls to 0 at the
                    // end.
                    return ((float)Mathf.Sin(Mathf.PI / 2 * (newTime + 1)));
                }
            case EaseType.sin4Pi_00: {
                    float newTime = t / d;
                    return ((float)Mathf.Sin(newTime * 4 * Mathf.PI));
                }
            case EaseType.sin3Pi4_00: {
                    float newTime = t / d;
                    // Three half cycles: positive, then negative, then positive, ending at sin(3π)
                    // = 0.
                    return ((float)Mathf.Sin(newTime * 3 * Mathf.PI));
                }
            case EaseType.sinPi2_01: {
                    float newTime = t / d;
                    return ((float)Mathf.Sin(newTime * 0.5f * Mathf.PI));
                }
            case EaseType.acelBreak_01: {
                    float newTime = t / d;
                    // Equal to (1 − cos(π·u))/2: 0 at the start, 0.5 at the midpoint and 1 at the
                    // end, with zero slope at both ends.
                    return ((float)((Mathf.Sin(newTime * Mathf.PI - Mathf.PI / 2) + 1)/2));
                }
            case EaseType.cos2Pi_11: {
                    float newTime = t / d;
                    // Starts at 1, reaches −1 at the midpoint and comes back to 1.
                    return ((float) Mathf.Cos(newTime * 2 * Mathf.PI));
                }
            case EaseType.backIn_01: {
                    float s = 1.70158f;
                    // With s = 1.70158 the curve dips below 0 before rising; t/d = 0.5 gives 0.25
                    // × (2.70158 × 0.5 − 1.70158) ≈ −0.088. The t/=d inside the expression
                    // normalises t before its later uses.
                    return (t/=d)*(t)*((s+1)*t - s);
                }   // End case
            case EaseType.backOut_01: {
                    float s = 1.70158f;
                    // t becomes t/d − 1 and so runs from −1 to 0. At t = d the result is exactly
                    // 1, and at t = 0 it is 1 × (−2.70158 + 1.70158) + 1 = 0.
                    float newTime = t = ((t / d) - 1);
                    return ((newTime * t * ((s + 1) * t + s) + 1));
                }   // End case
            case EaseType.backInOut_01: {
                    float s = 1.70158f;
                    // t is measured in half-durations from 0 to 2, and values below 1 are the
                    // first half. Whichever branch runs scales s by 1.525 to about 2.595, and the
                    // assignment happens before the trailing + s reads it.
                    if ((t /= d/2) < 1) {
                        return 0.5f*(t * t * (((s*=(1.525f))+1) * t - s));
                    }   // End if
                    float newTime = t = (t - 2);
                    return 0.5f*((newTime * newTime) * (((s*=(1.525f))+1) * t + s) + 2);
                }   // End case
            case EaseType.circIn_01: {
                    t /= d;
                    return 1f - Mathf.Sqrt(1 - t * t);
                }   // End case
            case EaseType.circOut_01: {
                    t/=d;
                    t--;
                    return Mathf.Sqrt(1 - t * t);
                }   // End case
            case EaseType.circInOut_01: {
                    // t is in half-durations; in the second half t − 2 runs from −1 to 0, so at
                    // the end the result is 0.5 × (1 + 1) = 1.
                    t /=d/2;
                    if (t < 1) {
                        return (-1f/2 * (Mathf.Sqrt(1 - t * t) - 1));
                    }   // End if
                    t -= 2;
                    return (1f/2*(Mathf.Sqrt(1 - t * t) + 1));
                }   // End case
            case EaseType.elasticIn_01: {
                    t /= d;
                    // p and s scale with d while t is normalised, so d cancels in the sine
                    // argument: (t·d − s)·2π/p = (t − 0.075)·2π/0.3. At t = d the decremented t is
                    // 0, the exponential factor is 1 and the sine is sin(−π/2), giving exactly 1.
                    float p = d * 0.3f;
                    float a = 1f;
                    float s = p / 4f;
                    float postFix = a * Mathf.Pow(2, 10f * (t -= 1)); // this is a fix, again, with post-increment operators
                    return -(postFix * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p));
                }   // End case
            // As in the other cases, t is divided by d here, so the decay 2^(-10t) runs over
            // normalised time.
            case EaseType.elasticOut_01: {
                    t /= d;
                    float p = d * 0.3f;
                    float a = 1f;
                    float s = p / 4f;
                    // At t = 0 the sine is sin(−π/2) = −1, so the result is exactly 0. At t = d it
                    // is 1 + 2⁻¹⁰ × 0.5 ≈ 1.0005.
                    return (a * Mathf.Pow(2, -10f * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + 1);
                }   // End case
            case EaseType.elasticInOut_01: {
                    t /= d / 2f;
                    // t is in half-durations and the period is widened to 0.45·d. Each branch
                    // decrements t, so the exponential factor reaches 1 at the midpoint from both
                    // sides.
                    float p = d * (0.3f * 1.5f);
                    float a = 1f;
                    float s = p / 4f;
                    float postFix;
                    if (t < 1) {
                        postFix = a * Mathf.Pow(2, 10f * (t -= 1)); // postIncrement is evil
                        return -0.5f * (postFix * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p));
                    }
                    postFix = a * Mathf.Pow(2, -10f * (t -= 1)); // postIncrement is evil
                    return postFix * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) * 0.5f + 1f;
                }   // End case
            case EaseType.expoIn_01:
                // The value at t = 0 is 2⁻¹⁰ ≈ 0.001, not exactly 0.
                return Mathf.Pow(2, 10 * (t / d - 1));
            case EaseType.expoOut_01:
                // The t == d test returns exactly 1 at the end instead of 1 − 2⁻¹⁰. Because t was
                // clamped to d, any t ≥ d lands here.
                return (1 - (t == d ? 0 : Mathf.Pow(2, -10 * t / d)));
            case EaseType.expoInOut_01: {
                    t /= d/2f;
                    if (t < 1) {
                        // At t = 0 this gives 0.5 × 2⁻¹⁰; the second half climbs to 0.5 × (2 −
                        // 2⁻¹⁰) ≈ 0.9995.
                        return 0.5f * Mathf.Pow(2, 10 * (t - 1));
                    }   // End if
                    t-=1;
                    return 1f/2 * (-Mathf.Pow(2, -10* t) + 2);
                }   // End case
            case EaseType.quadIn_01: {
                    t/=d;
                    return (t * t);
                }   // End case
            case EaseType.quadOut_01: {
                    t /= d;
                    // 2t − t² equals 1 − (1 − t)², the quadIn curve mirrored.
                    return (2 * t - t * t);
                }   // End case
            case EaseType.quadInOut_01: {
                    t /=d/2f;
                    if (t < 1) {
                        return 1f/2 * t * t;
                    }   // End if
                    t--;
                    // After t-- the second half runs t from 0 to 1; at t = 1 this is −0.5 × (1 ×
                    // −1 − 1) = 1.
                    return -1f/2 * (t * (t - 2) - 1);
                }   // End case
            case EaseType.cubicIn_01: {
                    t /= d;
                    return t * t * t;
                }   // End case
            case EaseType.cubicOut_01: {
                    t /= d;
                    t--;
                    return (1 + t * t * t);
                }   // End case
            case EaseType.cubicInOut_01: {
                    t /= d/2f;
                    if (t < 1) {
                        return 1f/2 * t * t * t;
                    }   // End if
                    // Subtracting 2 makes t run from −1 to 0 in the second half, so t³ + 2 climbs
                    // from 1 to 2 and the result from 0.5 to 1.
                    t -= 2;
                    return 1f/2 * (t * t * t + 2);
                }   // End case
            case EaseType.quartIn_01: {
                    t /= d;
                    return t * t * t * t;
                }   // End case
            case EaseType.quartOut_01: {
                    t /= d;
                    t--;
                    // After t--, t runs from −1 to 0, so 1 − t⁴ goes from 0 to 1.
                    return (1 - t * t * t * t);
                }   // End case
            case EaseType.quartInOut_01: {
                    t /= d/2f;
                    if (t < 1) {
                        return 1f/2 * t * t * t * t;
                    }   // End if
                    t -= 2;
                    return (-1f/2 * (t * t * t * t - 2));
                }   // End case
            case EaseType.quintIn_01: {
                    t /= d;
                    return (t * t * t * t * t);
                }   // End case
            case EaseType.quintOut_01: {
                    t /= d;
                    t--;
                    return (1 + t * t * t * t * t);
                }   // End case
            case EaseType.quintInOut_01: {
                    t /= d/2f;
                    if (t < 1) {
                        return 1f/2 * t * t * t * t * t;
                    }   // End if
                    t -= 2;
                    return 1f/2 * (t * t * t * t * t + 2);
                }   // End case
            case EaseType.sineIn_01:
                return 1 - Mathf.Cos(t / d * (Mathf.PI / 2f
                    ));
            case EaseType.sineOut_01:
                return Mathf.Sin(t / d * (Mathf.PI / 2f
                    ));
            case EaseType.sineInOut_01:
                // Equal to (1 − cos(π·t/d))/2, the same curve as the acelBreak_01 case.
                return -1f/2f * (Mathf.Cos(Mathf.PI * t / d) - 1);
            default:
                // Types with no case of their own, such as the bounce ones, return 0.
                return 0;
        }   // End switch
    }   // End of Get
}   // End of Ease
