/*
 * Two plain holders for ATIS remarks. ATISRemarks keeps an array of ATISRemark, and each
 * ATISRemark has a name, a synthesizable string, and selected and NOTAM flags, all behind
 * write-only properties.
 */
namespace Alvatec.InfiniteRunway
{
    public class ATISRemarks
    {
        private ATISRemark[] properties;
        public ATISRemark[] Properties
        {
            set
            {
            }
        }
    }
    public class ATISRemark
    {
        private string name, synthesizableString;
        private bool selected, notam;
        public string Name
        {
            set
            {
            }
        }
        public string SynthesizableString
        {
            set
            {
            }
        }
        public bool Selected
        {
            set
            {
            }
        }
        public bool IsNotam
        {
            set
            {
            }
        }
    }
}
