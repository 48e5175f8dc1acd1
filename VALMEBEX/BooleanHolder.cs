/*
 * A mutable box for one bool, so a value can be shared and changed through a reference.
 */
namespace VALMEBEX
{
    public class BooleanHolder
    {
        public BooleanHolder()
        { }

        public BooleanHolder(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }
}
