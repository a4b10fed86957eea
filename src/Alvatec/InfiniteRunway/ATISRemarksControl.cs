/*
 * A Grid that shows one ATISRemark, holding the remark with a selection check box and a name text
 * block.
 */
namespace Alvatec.InfiniteRunway
{
    using Alvatec.Framework;

    class ATISRemarksControl : Grid
    {
        private ATISRemark property;
        private CheckBox selectedCheckbox;
        private TextBlock nameTextBlock;
        public ATISRemarksControl(ATISRemark property)
        {

        }
        public override void Update(float p)
        {

        }
    }
}
