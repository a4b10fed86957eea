/*
 * Builds and shows in-game message dialogs and positioned popups on the current page's UI manager.
 * The ModalAlert overloads all lead to one method. It loads a dialog layout and fills in the title
 * and message. It picks a one-button or two-button layout depending on whether a secondary caption
 * was given. Each button removes the dialog, releases modality, disposes it and then reports a
 * ModalAlertResult. ModalDialog wraps any control over a dimmed backdrop, places it near a point
 * kept inside the back buffer, and closes itself when the game pauses or another control becomes
 * modal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    partial class ModalAlert
    {
        /// <summary>
        /// Only two distinct values exist; every other member equals MainAction or SecondaryAction,
        /// so an alias and its target compare equal and cannot both be switch case labels.
        /// </summary>
        public enum ModalAlertResult
        {
            MainAction,
            SecondaryAction,
            // Callers name the main button by what it does; a settings prompt whose main button
            // is Cancel applies its change on any other answer.
            Confirm = MainAction,
            CANCEL = MainAction,
            Left = MainAction,
            Yes = MainAction,
            Ok = MainAction,
            OK = MainAction,
            Button1 = MainAction,
            Cancel = SecondaryAction
        }

        /// <summary>
        /// Calls the full overload directly, not through the dispatcher, so the single-button alert
        /// is already on the page when this returns; the empty callback drops the result.
        /// </summary>
        public static void Show(string messageText, HorizontalAlignment horizontalAlignment = Framework.HorizontalAlignment.Center)
        {
            Show(AppResources.Global_Message, messageText, AppResources.Global_Ok, string.Empty, true, new Action<ModalAlertResult>((res) =>
            {

            }), horizontalAlignment);
        }

        /// <summary>
        /// The ShownAlert is returned at once and later completed with the pressed button's result;
        /// the dialog itself is built on a later dispatcher turn.
        /// </summary>
        public static ShownAlert Show(string titleText, string messageText)
        {
            var alert = new ShownAlert();
            Show(titleText, messageText, AppResources.Global_Ok, string.Empty, new Action<ModalAlertResult>((res) =>
            {
                alert.Complete(res);
            }));
            return alert;
        }

        /// <summary>
        /// Always modal and centered; completed is invoked without a null check when a button is
        /// pressed.
        /// </summary>
        public static void Show(string titleText, string messageText, string mainActionText, string secondaryActionText, Action<ModalAlertResult> completed)
        {
            Dispatcher.BeginInvoke(new Action(()=>{
            Show(titleText, messageText, mainActionText, secondaryActionText, true, new Action<ModalAlertResult>((res) =>
            {
                completed(res);

            }), HorizontalAlignment.Center);
        }));
        }

        public static void Show(string titleText, string messageText, string mainActionText, string secondaryActionText, bool asModal, Action<ModalAlertResult> completed, HorizontalAlignment horizontalAlignment = Framework.HorizontalAlignment.Center)
        {
            // Only the layout load runs under DPI scaling, and resolution scaling is restored
            // right after. titleText must be non-null because it is upper-cased.
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas messsageDialog = XamlLoader.LoadPage("UI/Pages/ModalAlert.xml", false);
            UIUtils.ScalingType = ScalingType.Resolution;
            messsageDialog.ShowBackground = asModal;
            messsageDialog.BackgroundColor = Theme.DarkBlueColor * 0.8f;

            var title = messsageDialog.FindControl("title") as TextBlock;
            title.VerticalTextAlignment = VerticalAlignment.Bottom;
            title.Text = titleText.ToUpper();

            var message = messsageDialog.FindControl("message") as TextBlock;
            message.VerticalTextAlignment = VerticalAlignment.Bottom;
            message.TextAlignment = horizontalAlignment;
            message.Text = messageText;

            Button actionButton = messsageDialog.FindControl("actionButton") as Button;
            Button mainActionButton = messsageDialog.FindControl("mainActionButton") as Button;
            Button secondaryActionButton = messsageDialog.FindControl("secondaryActionButton") as Button;

            // A null or empty secondary caption selects the lone actionButton; otherwise
            // mainActionButton and secondaryActionButton are shown and actionButton is hidden.
            if (String.IsNullOrEmpty(secondaryActionText))
            {
                mainActionButton.Visibility = false;
                secondaryActionButton.Visibility = false;
                actionButton.Visibility = true;
                actionButton.BackgroundColor = Theme.OrangeColor;
                actionButton.ShowOutline = false;

                actionButton.Text = mainActionText;
                actionButton.ButtonClicked += (object sender, EventArgs e) =>
                {
                    // Every handler removes, unmodals and disposes the dialog before calling
                    // completed, so a callback that opens another alert finds this one already
                    // gone; the page is looked up at click time, not at show time.
                    WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                    if (asModal)
                    {
                        WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                    }
                    messsageDialog.Dispose();
                    completed(ModalAlertResult.MainAction);
                };
            }
            else
            {
                actionButton.Visibility = false;

                mainActionButton.Visibility = true;
                mainActionButton.BackgroundColor = Theme.OrangeColor;
                mainActionButton.ShowOutline = false;
                mainActionButton.Text = mainActionText;
                mainActionButton.ButtonClicked += (object sender, EventArgs e) =>
                {
                    WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                    if (asModal)
                    {
                        WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                    }
                    messsageDialog.Dispose();
                    completed(ModalAlertResult.MainAction);
                };

                secondaryActionButton.Visibility = true;
                secondaryActionButton.BackgroundColor = Theme.SecondaryButtonColor;
                secondaryActionButton.ShowOutline = false;
                secondaryActionButton.Text = secondaryActionText;
                secondaryActionButton.ButtonClicked += (object sender, EventArgs e) =>
                {
                    WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                    if (asModal)
                    {
                        WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                    }
                    messsageDialog.Dispose();
                    completed(ModalAlertResult.SecondaryAction);
                };
            }



            // With asModal false the dialog is only added as a child, and the click handlers skip
            // ResetModal to match.
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(messsageDialog);
            if (asModal)
            {
                WindowContainer.Instance.CurrentPage.UIManager.SetModal(messsageDialog);
            }
        }
    }

    /// <summary>
    /// Hosts one control over a black backdrop at 0.75 alpha, and closes when the game pauses or
    /// when it is no longer the modal control.
    /// </summary>
    public class ModalDialog : Grid
    {
        public ModalDialog(UIControl control)
        {
            // Both publishers outlive the dialog, a static event and the core singleton, so these
            // handlers stay attached until Dispose removes them.
            UIManager.ModalDialogChanged += new EventHandler(UIManager_ModalDialogChanged);

            Core.InfiniteRunwayCore.Instance.Paused += new EventHandler(Instance_Paused);

            AddChild(0, 0, new RectangleShape() { Background = new Color(0, 0, 0, 0.75f) });
            AddChild(0, 0, control);

            this.control = control;
        }

        void Instance_Paused(object sender, EventArgs e)
        {
            Close();
        }

        public override void Dispose()
        {
            UIManager.ModalDialogChanged -= UIManager_ModalDialogChanged;
            Core.InfiniteRunwayCore.Instance.Paused -= Instance_Paused;
            base.Dispose();
        }

        /// <summary>
        /// Closes on any modal change that leaves another control or none as modal, so a dialog
        /// opened with setModal false closes on the next change of any kind.
        /// </summary>
        void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            if (UIManager.ModalControl == null || !UIManager.ModalControl.Equals(this))
            {
                Close();
            }
        }

        /// <summary>
        /// Releases modality only if this dialog holds it; a repeated call finds nothing to reset
        /// or remove and only sets Visibility again.
        /// </summary>
        public void Close()
        {
            if (UIManager.ModalControl != null && UIManager.ModalControl.Equals(this))
            {
                WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
            }
            Visibility = false;
            if (WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(this))
            {
                WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(this);
            }
        }

       UIControl control;

        internal void Open(Vector2 position, bool setModal=true)
        {
            Open(position, new Rectangle(0, 0, InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth, InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight), setModal);
        }

        /// <summary>
        /// Only the width and height of bounds are used. Position sets the left edge and the
        /// vertical centre, and the rectangle is then pushed inside the back buffer with edgeMargin
        /// to spare.
        /// </summary>
        internal void Open(Vector2 position, Rectangle bounds, bool setModal=true)
        {
            var area = new Rectangle(0, 0, InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth, InfiniteRunwayGame.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight);

            // Lets Open be called again to move an open dialog without adding it twice.
            if (!WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(this))
            {
                WindowContainer.Instance.CurrentPage.UIManager.AddChild(this);
            }

            var edgeMargin = UIUtils.ScaleForCurrentDPI(30); ;

            // Example with an 800x480 buffer, edgeMargin 30, a 200x100 size and position
            // (700,450): the rectangle starts at (700,400). Its right edge of 900 passes 800, so X
            // becomes 800-30-200=570. Its bottom of 500 passes 480, so Y drops by 500-480+30=50 to
            // 350.
            var controlBounds = new Rectangle((int)position.X, (int)position.Y - bounds.Height / 2, bounds.Width, bounds.Height);
            controlBounds.X = Math.Max(edgeMargin, controlBounds.X);
            controlBounds.Y = Math.Max(edgeMargin, controlBounds.Y);

            if (controlBounds.Right > area.Right)
            {
                controlBounds.X = area.Width - edgeMargin;
                controlBounds.X -= bounds.Width;
            }

            if (controlBounds.Bottom > area.Bottom)
            {
                controlBounds.Y -= controlBounds.Bottom - area.Bottom + edgeMargin;
            }

            // This second clamp overrides the right and bottom shifts, so a dialog larger than the
            // area keeps its top-left margin and overflows to the right or bottom instead.
            controlBounds.X = Math.Max(edgeMargin, controlBounds.X);
            controlBounds.Y = Math.Max(edgeMargin, controlBounds.Y);

            Bounds = controlBounds;

            control.Bounds = new Rectangle(0, 0, controlBounds.Width, controlBounds.Height);

            Visibility = true;
            if (setModal)
            {
                WindowContainer.Instance.CurrentPage.UIManager.SetModal(this);
            }
        }
    }
}
