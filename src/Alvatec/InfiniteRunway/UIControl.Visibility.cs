namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Showing and hiding a control in one call.
    /// </summary>
    public partial class UIControl
    {
        public void Show(bool show = true)
        {
            Visibility = show;
        }

        public void Hide(bool hide = true)
        {
            Visibility = !hide;
        }

        /// <summary>
        /// The controls have no animations of their own: playing one leaves the control as it is.
        /// </summary>
        public UIControl PlayAnimation()
        {
            return this;
        }
    }
}
