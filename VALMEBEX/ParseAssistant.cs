using System;
using System.Globalization;

namespace VALMEBEX
{
    //! %ParseAssistant class contains a set of static convenient methods that focus on SAFE way of converting string to another type.
    /*! All methods usually with prefix Parse[Type]Value works a bit like TryParse except generating exception when an error occurred. Rest of methods with
        prefix TryParse[Type]Value, are identical to their equivalent standard library functions.
    */
    public class ParseAssistant
    {
        #region Parsing methods

        //! Parses string for byte type. If error occurred, throws exception.
        public static byte ParseByteValue(string s)
        {
            // Null and "" are rejected here with a plain Exception, so callers see one message
            // whatever the target type.
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return byte.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for short type. If error occurred, throws exception.
        public static short ParseShortValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return short.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for int type. If error occurred, throws exception.
        public static int ParseIntegerValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return int.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for long type. If error occurred, throws exception.
        public static long ParseLongValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return long.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for float type. If error occurred, throws exception.
        public static float ParseFloatValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return float.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for double type. If error occurred, throws exception.
        public static double ParseDoubleValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return double.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for decimal type. If error occurred, throws exception.
        public static decimal ParseDecimalValue(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return decimal.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        //! Parses string for bool type. If error occurred, throws exception.
        public static bool ParseBooleanValue(string s)
        {
            // bool.Parse does not use a culture; it accepts "true" or "false" in any letter case,
            // with surrounding white space.
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return bool.Parse(s);
        }
            
        //! Parses string for %Guid type. If error occurred, throws exception.
        public static Guid ParseGuidValue(string s)
        {
            // The Guid constructor throws on text it cannot read as a Guid, so this method has no
            // failure return value.
            if (string.IsNullOrEmpty(s))
                throw new Exception("String is empty.");
            else
                return new Guid(s);
        }

        #endregion

        #region TryParse methods

        //! Tries to parse string for byte type.
        public static bool TryParseByteValue(string s, out byte byteResult)
        {
            // Null or empty input fails here before the library call, and the out value is set to
            // zero so the caller always gets a defined result.
            if (string.IsNullOrEmpty(s))
            {
                byteResult = 0;
                return false;
            }
            // Same style and culture as ParseByteValue, so text that one method accepts is also
            // accepted by the other.
            return byte.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out byteResult);
        }

        //! Tries to parse string for short type.
        public static bool TryParseShortValue(string s, out short shortResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                shortResult = 0;
                return false;
            }
            return short.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out shortResult);
        }

        //! Tries to parse string for int type.
        public static bool TryParseIntegerValue(string s, out int intResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                intResult = 0;
                return false;
            }
            return int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult);
        }

        //! Tries to parse string for long type.
        public static bool TryParseLongValue(string s, out long longResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                longResult = 0;
                return false;
            }
            return long.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out longResult);
        }

        //! Tries to parse string for float type.
        public static bool TryParseFloatValue(string s, out float floatResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                floatResult = 0;
                return false;
            }
            return float.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out floatResult);
        }

        //! Tries to parse string for double type.
        public static bool TryParseDoubleValue(string s, out double doubleResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                doubleResult = 0;
                return false;
            }
            // Using the invariant culture means "1.5" reads as one and a half even where the
            // device writes decimals with a comma.
            return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleResult);
        }

        //! Tries to parse string for decimal type.
        public static bool TryParseDecimalValue(string s, out decimal decimalResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                decimalResult = 0;
                return false;
            }
            return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalResult);
        }

        //! Tries to parse string for bool type.
        public static bool TryParseBooleanValue(string s, out bool boolResult)
        {
            if (string.IsNullOrEmpty(s))
            {
                // The out value is set to false on empty input, matching what bool.TryParse does
                // on its own failures.
                boolResult = false;
                return false;
            }
            // bool.TryParse accepts "True" or "true" in any case, so JSON literals of either case
            // come back as values.
            return bool.TryParse(s, out boolResult);
        }

        #endregion
    }
}
