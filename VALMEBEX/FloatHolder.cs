/*
 * Mutable box around one float that is shared by reference; Value defaults to 0.
 */
namespace VALMEBEX
{
    public class FloatHolder
    {
        public FloatHolder()
        {
        }

        public FloatHolder(float value)
        {
            this.Value = value;
        }

        public float Value { get; set; }
    }
}
