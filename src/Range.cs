/*
 * Serializable float interval with helpers that sample, interpolate and clamp between min and max,
 * plus operators that return a shifted or scaled copy.
 */
using UnityEngine;

[System.Serializable]
public class Range {
    public float min;
    /// <summary>
    /// Defaults to 1, so a Range made with the parameterless constructor spans 0 to 1.
    /// </summary>
    public float max = 1;

    public Range() {}
    public Range(float _min, float _max) {
        min = _min;
        max = _max;
    }

    public float distance { get { return Mathf.Abs(max - min); } }
    public float center { get { return Lerp(0.5f); } }

    public void Set(float _min, float _max) {
        min = _min;
        max = _max;
    }

    /// <summary>
    /// Both ends are inclusive; if min is greater than max, no value is contained.
    /// </summary>
    public bool Contains(float _value) { return _value >= min && _value <= max; }
    public float GetRandom() { return UnityEngine.Random.Range(min, max); }
    /// <summary>
    /// Mathf.Lerp clamps _delta to 0..1, so Lerp(2) returns max.
    /// </summary>
    public float Lerp(float _delta) { return Mathf.Lerp(min, max, _delta); }
    public float InverseLerp(float _value) { return Mathf.InverseLerp(min, max, _value); }
    public float Clamp(float _value) { return Mathf.Clamp(_value, min, max); }

    public static Range operator+(Range _left, float _right) { return new Range(_left.min + _right, _left.max + _right); }
    public static Range operator+(Range _left, int _right) { return new Range(_left.min + _right, _left.max + _right); }
    /// <summary>
    /// A negative factor leaves min above max; for example (1, 2) × −1 gives min −1 and max −2.
    /// </summary>
    public static Range operator*(Range _left, float _right) { return new Range(_left.min * _right, _left.max * _right); }
    public static Range operator*(Range _left, int _right) { return new Range(_left.min * _right, _left.max * _right); }
}
