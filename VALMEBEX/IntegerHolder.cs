/*
 * Mutable box around one int that is shared by reference; Value defaults to 0.
 */
namespace VALMEBEX
{
    public class IntegerHolder
    {
        public IntegerHolder()
        {
        }

        public IntegerHolder(int value)
        {
            this.Value = value;
        }

        public int Value { get; set; }
    }
}
