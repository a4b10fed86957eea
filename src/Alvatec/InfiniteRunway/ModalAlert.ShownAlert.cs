using System;

namespace Alvatec.InfiniteRunway
{
    partial class ModalAlert
    {
        /// <summary>
        /// An alert on screen: Completed reports the button that closed it.
        /// </summary>
        public class ShownAlert
        {
            public event Action<ModalAlertResult> Completed;

            internal void Complete(ModalAlertResult result)
            {
                Completed?.Invoke(result);
            }
        }
    }
}
