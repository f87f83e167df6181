/*
 * Builds value tweens that the caller advances once per frame with Update and reads with Get;
 * GetTween only forwards to the constructor.
 */
using UnityEngine;


public class MathUtils {
    /// <summary>
    /// Gets a two number tween
    /// </summary>
    /// <returns>The tween.</returns>
    /// <param name="startValue">Start value.</param>
    /// <param name="endValue">End value.</param>
    /// <param name="duration">Tween duration.</param>
    /// <param name="loop">Loop.</param>
    /// <param name="easeType">Ease functions type.</param>
    public static Tween GetTween(float startValue, float endValue, float duration, bool loop, IEaseFunction.eType easeType) {
        return new Tween(startValue, endValue, duration, loop, easeType);
    }

    public class Tween {
        private float startValue;
        private float endValue;
        private float duration;

        private bool loop;
        private IEaseFunction easeFunction;

        private float currentTime;
        private float currentValue;


        public Tween(float startValue, float endValue, float duration, bool loop, IEaseFunction.eType easeType) {
            this.startValue = startValue;
            this.endValue = endValue;
            this.duration = duration;
            this.loop = loop;
            this.easeFunction = IEaseFunction.create(easeType);
            this.currentValue = startValue;
        }
        
        public void Update() {
            if (currentTime < duration) {
                currentTime += Time.deltaTime;
                // Clamping makes the last step land exactly on duration, so an ease that returns 1
                // at the end yields exactly endValue.
                currentTime = Mathf.Min(currentTime, duration);

                float ratio = easeFunction.getValue(currentTime, duration);
                // Blends linearly by the eased ratio: start 0, end 10 and ratio 0.25 give 2.5.
                currentValue = ratio * endValue + (1 - ratio) * startValue;
            } else if (loop) {
                currentTime = 0;
                currentValue = startValue;
            }
        }

        public float Get() {
            return currentValue;
        }

        public bool IsFinished() {
            // A looping tween never reports finished. A non-looping tween with zero duration is
            // finished at once and keeps startValue, because Update never interpolates.
            if (loop || currentTime < duration) {
                return false;
            }
            return true;
        }
    }
}
