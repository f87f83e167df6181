/*
 * Integer counterpart of Range, with inclusive random sampling and truncating interpolation.
 */
using UnityEngine;

[System.Serializable]
public class RangeInt {
    public int min;
    public int max = 1;

    public RangeInt() {}
    public RangeInt(int _min, int _max) {
        min = _min;
        max = _max;
    }

    public int distance { get { return Mathf.Abs(max - min); } }
    public int center { get { return Lerp(0.5f); } }

    public void Set(int _min, int _max) {
        min = _min;
        max = _max;
    }

    public bool Contains(int _value) { return _value >= min && _value <= max; }
    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so max + 1 makes max reachable: (1,
    /// 3) yields 1, 2 or 3.
    /// </summary>
    public int GetRandom() { return UnityEngine.Random.Range(min, max + 1); }
    /// <summary>
    /// The cast truncates toward zero, so the center of (0, 3) is 1.
    /// </summary>
    public int Lerp(float _delta) { return (int) Mathf.Lerp(min, max, _delta); }
    public int InverseLerp(float _value) { return (int)Mathf.InverseLerp(min, max, _value); }
}
