/*
 * Static JSON facade that forwards Serialize and Deserialize to a replaceable JsonProvider; until
 * one is set, the inert NullJsonProvider is used.
 */
namespace VALMEBEX
{
    public class Json
    {
        private static JsonProvider _Provider;

        /// <summary>
        /// Created on first read, and assigning null restores the default, so the getter never
        /// returns null.
        /// </summary>
        public static JsonProvider Provider
        {
            get
            {
                if (_Provider == null)
                {
                    _Provider = GetDefault();
                }

                return _Provider;
            }
            set
            {
                if (value == null)
                {
                    value = GetDefault();
                }

                _Provider = value;
            }
        }

        private static JsonProvider GetDefault()
        {
            return new NullJsonProvider();
        }

        public static string Serialize<T>(T value)
        {
            return Provider.Serialize(value);
        }

        public static T Deserialize<T>(string valueJson)
        {
            return Provider.Deserialize<T>(valueJson);
        }
    }

    /// <summary>
    /// Subclasses supply both directions, and Json passes the type argument and the value straight
    /// through to them.
    /// </summary>
    public abstract class JsonProvider
    {
        public abstract string Serialize<T>(T value);
        public abstract T Deserialize<T>(string valueJson);
    }
}
