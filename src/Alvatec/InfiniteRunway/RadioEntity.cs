/*
 * Declares a radio entity whose frequency sits in a protected field.
 */
namespace Alvatec.InfiniteRunway
{
    public class RadioEntity
    {
        protected Frequency _Frequency;
        public Frequency Frequency
        {
            set 
            {
            }
        }
    }
}
