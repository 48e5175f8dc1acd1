/*
 * Mutable box around one double that is shared by reference; Value defaults to 0.
 */
namespace VALMEBEX
{
    public class DoubleHolder
    {
        public DoubleHolder()
        {
        }

        public DoubleHolder(double value)
        {
            this.Value = value;
        }

        public double Value { get; set; }
    }
}
