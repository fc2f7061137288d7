/*
 * Static easing helpers that map a progress value t onto the range from start to end along cubic,
 * quadratic, exponential, elastic and back curves. Each float version clamps first: t below 0
 * returns start and t above 1 returns end. The Vector3 and Color overloads ease each component on
 * its own through the float version with the same t, so all components follow one curve.
 */
using UnityEngine;

namespace Milavia.Unity
{
    public static class Tweener
    {
        public static float CubicEaseIn(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // This is t cubed, so t = 0.5 covers 12.5% of the range.
            return (end - start) * t * t * t + start;
        }

        public static Vector3 CubicEaseIn(Vector3 start, Vector3 end, float t)
        {
            var x = CubicEaseIn(start.x, end.x, t);
            var y = CubicEaseIn(start.y, end.y, t);
            var z = CubicEaseIn(start.z, end.z, t);
            return new Vector3(x, y, z);
        }
        public static Color CubicEaseIn(Color start, Color end, float t)
        {
            var r = CubicEaseIn(start.r, end.r, t);
            var g = CubicEaseIn(start.g, end.g, t);
            var b = CubicEaseIn(start.b, end.b, t);
            var a = CubicEaseIn(start.a, end.a, t);
            return new Color(r, g, b, a);
        }
        
        public static float CubicEaseOut(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // Shifting to t - 1 makes (t - 1)^3 + 1 rise fast and then flatten; t = 0.5 gives
            // -0.125 + 1 = 87.5% of the range.
            --t;
            return (end - start) * (t * t * t + 1) + start;
        }

        public static Vector3 CubicEaseOut(Vector3 start, Vector3 end, float t)
        {
            var x = CubicEaseOut(start.x, end.x, t);
            var y = CubicEaseOut(start.y, end.y, t);
            var z = CubicEaseOut(start.z, end.z, t);
            return new Vector3(x, y, z);
        }

        public static float CubicEaseInOut(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // Doubling t splits the curve into an ease-in over the first half of the range and an
            // ease-out over the second half. Example: t = 0.25 gives 0.5^3 / 2 = 6.25%; t = 0.75
            // becomes 1.5 - 2 = -0.5, giving (-0.125 + 2) / 2 = 93.75%.
            t *= 2;

            if (t < 1)
            {
                return t * t * t * (end - start) / 2 + start;
            }

            t -= 2;
            return (t * t * t + 2) * (end - start) / 2 + start;
        }

        public static Vector3 CubicEaseInOut(Vector3 start, Vector3 end, float t)
        {
            var x = CubicEaseInOut(start.x, end.x, t);
            var y = CubicEaseInOut(start.y, end.y, t);
            var z = CubicEaseInOut(start.z, end.z, t);
            return new Vector3(x, y, z);
        }

        public static float QuadraticEaseIn(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // t = 0.5 gives 25% of the range.
            return (end - start) * t * t + start;
        }
        public static Vector3 QuadraticEaseIn(Vector3 start, Vector3 end, float t)
        {
            var x = QuadraticEaseIn(start.x, end.x, t);
            var y = QuadraticEaseIn(start.y, end.y, t);
            var z = QuadraticEaseIn(start.z, end.z, t);
            return new Vector3(x, y, z);
        }
        
        public static Color QuadraticEaseIn(Color start, Color end, float t)
        {
            var r = QuadraticEaseIn(start.r, end.r, t);
            var g = QuadraticEaseIn(start.g, end.g, t);
            var b = QuadraticEaseIn(start.b, end.b, t);
            var a = QuadraticEaseIn(start.a, end.a, t);
            return new Color(r, g, b, a);
        }

        public static float QuadraticEaseOut(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // -t(t - 2) equals 2t - t^2, which is 0 at t = 0, 0.75 at t = 0.5 and 1 at t = 1.
            return -(end - start) * t * (t - 2) + start;
        }
        public static Vector3 QuadraticEaseOut(Vector3 start, Vector3 end, float t)
        {
            var x = QuadraticEaseOut(start.x, end.x, t);
            var y = QuadraticEaseOut(start.y, end.y, t);
            var z = QuadraticEaseOut(start.z, end.z, t);
            return new Vector3(x, y, z);
        }

        public static float QuadraticEaseInOut(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // Dividing by 0.5 doubles t. In the second half t-- maps t to 0..1, and -(t(t - 2) -
            // 1) / 2 runs from 0.5 to 1; t = 0.75 becomes 0.5, giving -(-0.75 - 1) / 2 = 87.5%.
            t /= .5f;
            if (t < 1)
                return (end - start) / 2 * t * t + start;
            t--;
            return -(end - start) / 2 * (t * (t - 2) - 1) + start;
        }

        public static float ExponentialEaseIn(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // 2^(10(t - 1)) is 1 at t = 1 and 1/1024 at t = 0, so the curve begins about 0.1% of
            // the range past start.
            return (end - start) * Mathf.Pow(2, 10 * (t - 1)) + start;
        }

        public static Color ExponentialEaseIn(Color start, Color end, float t)
        {
            var r = ExponentialEaseIn(start.r, end.r, t);
            var g = ExponentialEaseIn(start.g, end.g, t);
            var b = ExponentialEaseIn(start.b, end.b, t);
            var a = ExponentialEaseIn(start.a, end.a, t);
            return new Color(r, g, b, a);
        }
        
        public static float ElasticEaseOut(float start, float end, float t, float amplitudeMultiplier = 1)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // With period p = 0.3 and phase shift s = p / 4, the sine is -1 at t = 0, so the
            // result begins at end - c * amplitudeMultiplier, which equals start only when the
            // multiplier is 1. The 2^(-10t) factor damps the oscillation around end.
            var p = 0.3f;
            var s = p / 4;
            var c = end - start;
            return c * Mathf.Pow(2, -10 * t) * amplitudeMultiplier * Mathf.Sin((t - s) * (2 * Mathf.PI) / p) + end;
        }
        
        public static Vector3 ElasticEaseOut(Vector3 start, Vector3 end, float t, float amplitudeMultiplier = 1)
        {
            var x = ElasticEaseOut(start.x, end.x, t, amplitudeMultiplier);
            var y = ElasticEaseOut(start.y, end.y, t, amplitudeMultiplier);
            var z = ElasticEaseOut(start.z, end.z, t, amplitudeMultiplier);
            return new Vector3(x, y, z);
        }

        public static float ExpoEaseOut(float start, float end, float t)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            // 1 - 2^(-10t) is 0 at t = 0 and 1 - 1/1024 at t = 1, and t = 0.1 already gives 50% of
            // the range.
            return (end - start) * (-Mathf.Pow(2, -10 * t) + 1) + start;
        }

        public static Vector3 ExpoEaseOut(Vector3 start, Vector3 end, float t)
        {
            var x = ExpoEaseOut(start.x, end.x, t);
            var y = ExpoEaseOut(start.y, end.y, t);
            var z = ExpoEaseOut(start.z, end.z, t);
            return new Vector3(x, y, z);
        }

        public static float BackEaseOut(float start, float end, float t, float scale = 1.70158f)
        {
            if (t < 0)
                return start;
            if (t > 1)
                return end;

            var c = end - start;
            // --t shifts t to t - 1 before the rest of the expression reads it, so t = 0 gives
            // (-1)(-(scale + 1) + scale) + 1 = 0, which is start. At t = 0.8 with the default
            // scale the factor is about 1.046, overshooting end before settling back. With scale =
            // 0 this reduces to the cubic ease-out.
            return c * (--t * t * ((scale + 1) * t + scale) + 1) + start;
        }

        public static Vector3 BackEaseOut(Vector3 start, Vector3 end, float t, float scale = 1.70158f)
        {
            var x = BackEaseOut(start.x, end.x, t, scale);
            var y = BackEaseOut(start.y, end.y, t, scale);
            var z = BackEaseOut(start.z, end.z, t, scale);
            return new Vector3(x, y, z);
        }
    }
}
