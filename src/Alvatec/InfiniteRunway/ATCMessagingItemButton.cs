/*
 * A Grid-based button for one messaging entry. It holds square and flat layout grids, a background
 * rectangle, an inner button, text blocks for full, top, middle and bottom text and a message
 * index, a progress slider, a canvas, and send-status and back buttons. It exposes a Clicked event
 * and write-only IsAutoSend, IsSquareItem, SelectionPending, Entry and CurrentEntity properties.
 * Dispose adds nothing beyond the base Grid's disposal.
 */
namespace Alvatec.InfiniteRunway
{
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.ATC;
    using System;
    using global::RenleLix.Cloud.Multiplayer.Shared;

    public class ATCMessagingItemButton : Grid
    {
        private Grid squareGrid;
        private Grid flatGrid;

        private RectangleShape backgroundRectangle;
        private Button button;

        private SelectionEntry entry;
        private TextBlock fullTextBlock;
        private TextBlock topTextBlock;
        private TextBlock middleTextBlock;
        private TextBlock bottomTextBlock;
        private TextBlock msgIndexTextBlock;
        private ProgressSlider progressSlider;
        private Canvas canvas;
        private Button sendStatusButton, backButton;
        private float maxTime;
        private bool isAutoSend;

        public event EventHandler Clicked;

        public bool IsAutoSend
        {
            set
            {
            }
        }
        public bool IsSquareItem
        {
            set
            {
            }
        }

        public ATCMessagingItemButton()
        {
        }

        private void ProcessItems(Canvas canvas, string postfix)
        {

        }
        public override void Dispose()
        {
            base.Dispose();
        }
        
        private void GetItems(Canvas canvas, string postfix)
        {

        }

        internal void Initialize()
        {

        }

        private void OverlayRectangle_ButtonClicked(object sender, EventArgs e)
        {

        }
        private void OverlayRectangle_FingerReleased(object sender, TouchActionEventArgs e)
        {

        }
        private bool isDown, selectionPending;

        private void OverlayRectangle_FingerPressed(object sender, TouchActionEventArgs e)
        {

        }
        public void SetEntry(SelectionEntry entry, WorldEntity currentEntity)
        {

        }

        public bool SelectionPending
        {
            set
            {
            }
        }
        public void Recycle()
        {

        }

        public SelectionEntry Entry
        {
            set
            {
            }
        }
        private bool massive;
        /// <summary>
        /// This is an instance field of type NetworkedATCWorld, private to each button, unlike the
        /// World members used by the other controls.
        /// </summary>
        private NetworkedATCWorld World;
        private WorldEntity currentEntity;

        public WorldEntity CurrentEntity
        {
            set
            {
            }
        }
        public override void Update(float p)
        {

        }
        
        public override void Render(RenderingContext context)
        {

        }

    }
}
