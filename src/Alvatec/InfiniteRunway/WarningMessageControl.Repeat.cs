/*
 * Lays out a warning panel as a Grid built from three sub-grids, top, bottom and footer, each with
 * its own background rectangle. It also holds info text blocks, a close label, a violations-count
 * label and two icon buttons. Show receives a MessageEventArgs, RemoveItem takes a message ID, and
 * RemoveMessage takes an ID together with the list to search. Update and Dispose override the
 * Grid's members, Close is public, and Instance_Paused has the standard event-handler shape.
 */
using Alvatec.RenleLix;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class WarningMessageControl : Grid
    {
        // ============================================
        // === Private Variables
        // ============================================
        private TextBlock topInfoTextBlock;
        /// <summary>
        /// Despite their TextBlock-style names, both icon fields are Buttons, so they bring button
        /// behaviour rather than plain text.
        /// </summary>
        private Button topIconTextBlock;
        private TextBlock bottomInfoTextBlock;
        private Button bottomIconTextBlock;
        private Grid topGrid;
        private Grid bottomGrid;
        private Grid footerGrid;
        private RectangleShape topBackgroundRectangle;
        private RectangleShape bottomBackgroundRectangle;
        private TextBlock closeTextBlock;
        private TextBlock violationsCountTextBlock;
        private PageBase currentPage;
        private RectangleShape footerBackgroundRectangle;

        // ============================================
        // === Public members
        // ============================================
        #region Public members
        /// <summary>
        /// Initializes a new instance of the <see cref="WarningMessageControl"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WarningMessageControl()
        {
        }
        #endregion Public members

        // ============================================
        // === Private methods
        // ============================================
        #region Private methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InfoTextBlock_Clicked(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Show(MessageEventArgs e)
        {
        }
        /// <summary>
        /// Updates this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(float p)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Instance_Paused(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveItem(int messageID)
        {
        }

        /// <summary>
        /// Takes the list as a parameter, so the same removal by ID can run against whatever list
        /// of MessageEventArgs the caller passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveMessage(int messageID, List<MessageEventArgs> messages)
        {
        }
        #endregion Private methods
    }
}
