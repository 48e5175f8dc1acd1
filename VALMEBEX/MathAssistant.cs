/*
 * Static wrappers that pass each call straight to System.Math, covering constants, absolute value,
 * trigonometric and hyperbolic functions, rounding, logarithms, min, max, powers and square root.
 * Angles are in radians throughout.
 */
using System;

namespace VALMEBEX
{
    public class MathAssistant
    {
        public static double Pi
        {
            get
            {
                return Math.PI;
            }
        }

        public static double E
        {
            get
            {
                return Math.E;
            }
        }

        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue, which has no positive counterpart;
        /// the long overload does the same for long.MinValue.
        /// </summary>
        public static int Abs(int intValue)
        {
            return Math.Abs(intValue);
        }

        public static long Abs(long longValue)
        {
            return Math.Abs(longValue);
        }

        public static float Abs(float floatValue)
        {
            return Math.Abs(floatValue);
        }

        public static double Abs(double doubleValue)
        {
            return Math.Abs(doubleValue);
        }

        /// <summary>
        /// Inputs outside -1..1 return NaN; Acos returns results in 0..π and Asin in -π/2..π/2.
        /// </summary>
        public static double Acos(double value)
        {
            return Math.Acos(value);
        }

        public static double Asin(double value)
        {
            return Math.Asin(value);
        }

        public static double Atan(double value)
        {
            return Math.Atan(value);
        }

        /// <summary>
        /// Takes y first: Atan2(1, -1) is 3π/4, about 2.356, because the signs of both arguments
        /// pick the quadrant.
        /// </summary>
        public static double Atan2(double y, double x)
        {
            return Math.Atan2(y, x);
        }

        /// <summary>
        /// Rounds toward positive infinity: Ceil(-1.5) is -1, while Floor(-1.5) is -2.
        /// </summary>
        public static double Ceil(double value)
        {
            return Math.Ceiling(value);
        }

        public static double Cos(double value)
        {
            return Math.Cos(value);
        }

        public static double Cosh(double value)
        {
            return Math.Cosh(value);
        }

        public static double Exp(double value)
        {
            return Math.Exp(value);
        }

        public static double Floor(double value)
        {
            return Math.Floor(value);
        }

        /// <summary>
        /// Natural logarithm: Log(0) is negative infinity and a negative input gives NaN; Log10
        /// follows the same rules.
        /// </summary>
        public static double Log(double value)
        {
            return Math.Log(value);
        }

        public static double Log10(double value)
        {
            return Math.Log10(value);
        }

        public static int Max(int intValue1, int intValue2)
        {
            return Math.Max(intValue1, intValue2);
        }

        public static long Max(long longValue1, long longValue2)
        {
            return Math.Max(longValue1, longValue2);
        }

        /// <summary>
        /// For float and double a NaN argument makes Math.Max return NaN, and the Min overloads do
        /// the same.
        /// </summary>
        public static float Max(float floatValue1, float floatValue2)
        {
            return Math.Max(floatValue1, floatValue2);
        }

        public static double Max(double doubleValue1, double doubleValue2)
        {
            return Math.Max(doubleValue1, doubleValue2);
        }

        public static int Min(int intValue1, int intValue2)
        {
            return Math.Min(intValue1, intValue2);
        }

        public static long Min(long longValue1, long longValue2)
        {
            return Math.Min(longValue1, longValue2);
        }

        public static float Min(float floatValue1, float floatValue2)
        {
            return Math.Min(floatValue1, floatValue2);
        }

        public static double Min(double doubleValue1, double doubleValue2)
        {
            return Math.Min(doubleValue1, doubleValue2);
        }

        /// <summary>
        /// Pow(2, 10) is 1024, while a negative base with a fractional exponent, as in Pow(-8, 1.0
        /// / 3), gives NaN.
        /// </summary>
        public static double Pow(double x, double y)
        {
            return Math.Pow(x, y);
        }

        public static double Sin(double value)
        {
            return Math.Sin(value);
        }

        public static double Sinh(double value)
        {
            return Math.Sinh(value);
        }

        /// <summary>
        /// A negative input gives NaN rather than an exception.
        /// </summary>
        public static double Sqrt(double value)
        {
            return Math.Sqrt(value);
        }

        public static double Tan(double value)
        {
            return Math.Tan(value);
        }

        public static double Tanh(double value)
        {
            return Math.Tanh(value);
        }
    }
}
