/*
 * Inert provider: Serialize always returns null, and Deserialize returns default(T), which is null
 * for reference types and zero for numbers.
 */
namespace VALMEBEX
{
    public class NullJsonProvider : JsonProvider
    {
        public NullJsonProvider()
        {
        }

        public override string Serialize<T>(T value)
        {
            return null;
        }

        public override T Deserialize<T>(string valueJson)
        {
            return default(T);
        }
    }
}
