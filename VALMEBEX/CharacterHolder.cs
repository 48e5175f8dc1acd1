/*
 * A mutable box for one char, so a value can be shared and changed through a reference.
 */
namespace VALMEBEX
{
    public class CharacterHolder
    {
        public CharacterHolder()
        { }

        public CharacterHolder(char value)
        {
            Value = value;
        }

        public char Value { get; set; }
    }
}
