/*
 * Keeps the stack pointer visible by scrolling toward its row before each normal memory-view
 * redraw.
 */
using GVM.Views.MemoryViews;
using System.Drawing;

namespace GVM.Views
{
    public class StackView: MemoryView
    {
        const int lowerMargin = 16;
        const int upperMargin = 32;

        /// <summary>
        /// AutoScrollPosition reads negative, so it is flipped first. If SP lies above the margin,
        /// the view scrolls up just past it; if it lies below the bottom margin, its row is
        /// centred.
        /// </summary>
        public override void UpdateView()
        {
            Point pos = AutoScrollPosition;
            pos.X = -pos.X;
            pos.Y = -pos.Y;
            int spY = vm.State.SP * PixelsPerByte;
            int top = pos.Y + lowerMargin;
            int bottom = pos.Y + ClientRectangle.Height - upperMargin;
            if (spY < top)
                pos.Y = spY - lowerMargin;
            else if (spY > bottom)
                pos.Y = spY - ClientRectangle.Height / 2;
            AutoScrollPosition = pos;
            base.UpdateView();
        }
    }
}
