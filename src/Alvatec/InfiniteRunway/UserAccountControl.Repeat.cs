/*
 * Builds an account panel on top of ResizableListBox. Its fields hold the row controls: a callsign
 * text block, buttons for forum name, subscription, stats, account linking and switching, an
 * upgrade button and a grade control. Control events come back through the *_Clicked and
 * *_ButtonClicked handlers, and rows are drawn through AccountRows_RenderingItem. Two async
 * handlers take the result of closed modal alerts. Render, Update and Dispose override the list
 * box's own members, while Resize takes a new width and height.
 */
using System;
using System.Runtime.Versioning;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.InfiniteRunway;
using Alvatec.Iap;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public
        class UserAccountControl
            : ResizableListBox
    {
        // ============================================
        // === Private variables
        // ============================================
        private bool boundsSet;
        private int titleFont;
        private int descriptionFont;

        // Items in the list
        private TextBlock callsignField;
        private Button forumNameButton;
        private Button manageSubscriptionButton;
        private Button statsButton;
        private Button linkAccountButton;
        private Button switchAccountButton;
        private UpgradeButton upgradeButton;
        private GradeControl control;

        private int descriptionFieldWidth;
        // ============================================
        // === Constructors and Destructors
        // ============================================

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserAccountControl()
        {
        }
        // ============================================
        // === Private Methods
        // ============================================
        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetupItems()
        {
        }

        #region Inner Classes
        /// <summary>
        /// Row model with four set-only properties. Outside code can assign them, for example in an
        /// object initializer, but cannot read them back through the properties.
        /// </summary>
        private
            class
                UserAccountItem
                    {
                        // ============================================
                        // === Public properties
                        // ============================================
                        #region Properties
                        public string Title
                        {
                            [MethodImpl(MethodImplOptions.NoInlining)]
                            set
                            {
                            }
                        }

                        public string Description
                        {
                            [MethodImpl(MethodImplOptions.NoInlining)]
                            set
                            {
                            }
                        }

                        /// <summary>
                        /// Typed object, so any value fits. A reader has to cast it back to its
                        /// real type, and a wrong cast throws InvalidCastException.
                        /// </summary>
                        public object ActionItem
                        {
                            [MethodImpl(MethodImplOptions.NoInlining)]
                            set
                            {
                            }
                        }

                        public bool Active
                        {
                            [MethodImpl(MethodImplOptions.NoInlining)]
                            set
                            {
                            }
                        }

                        #endregion Properties

                        // ============================================
                        // === Public members
                        // ============================================
                        #region Public Members
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        public UserAccountItem()
                        {
                        }
                        #endregion Public Members

                        /// <summary>
                        /// Backing fields for the four setters above. Being private to the nested
                        /// class, they cannot be accessed even by the enclosing UserAccountControl.
                        /// </summary>
                        private
                            string title;
                                        private
                            string description;
                                        private
                            object actionItem;
                                        private
                            bool active;
                    }
        #endregion Inner Classes

        // ============================================
        // === Event Handlers
        // ============================================
        #region Event Handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CallsignField_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each handler has the (object sender, EventArgs e) shape, so it can be attached to a
        /// standard EventHandler event. Sender arrives typed as object and needs a cast before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForumNameButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StatsButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ManageSubscriptionButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LinkAccountButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SwitchAccountButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoginButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAuthData()
        {
        }

        /// <summary>
        /// Per-row draw callback. It gets the owning list, the rendering context, the row's item
        /// typed as object (cast before use), the row's rectangle, the foreground colour to draw
        /// with and the row index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AccountRows_RenderingItem(ResizableListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
        }
        #endregion Event Handlers

        // ============================================
        // === Overrides
        // ============================================
        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(float p)
        {
        }

        /// <summary>
        /// Resize is a plain public method, not an override, so it runs only when called through a
        /// UserAccountControl-typed reference, never through a ResizableListBox one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }
        #endregion Overrides
        #endregion Methods

        /// <summary>
        /// Both alert callbacks are async void. Whoever closes the alert cannot await them, and any
        /// exception they throw is raised on the synchronization context instead of being returned
        /// to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ManageSubscriptionAlert_Closed(ModalAlert.ModalAlertResult result)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void SubscriptionAlert_Closed(ModalAlert.ModalAlertResult result)
        {
        }
    }
}
