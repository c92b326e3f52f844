/*
 * Base for resize commands: it holds the width, height and position changes as protected deltas,
 * exposes the position change as Offset, and derives from an anchor the negative offset on each
 * axis for a size change.
 */
using Microsoft.DirectX;


namespace ToolFramework.ToolCommands
{
    public abstract class ResizeCommand : ToolCommand
    {
        public enum Anchor
        {
            TopLeft,
            Top,
            TopRight,
            Left,
            Center,
            Right,
            BottomLeft,
            Bottom,
            BottomRight
        }

        /// <summary>
        /// All four deltas are zero after construction; Offset reports only m_deltaX and m_deltaY.
        /// </summary>
        protected int m_deltaWidth;
        protected int m_deltaHeight;
        protected int m_deltaX;
        protected int m_deltaY;

        public ResizeCommand()
        {
            m_deltaWidth = 0;
            m_deltaHeight = 0;
            m_deltaX = 0;
            m_deltaY = 0;
        }

        public Vector2 Offset
        {
            get { return new Vector2(m_deltaX, m_deltaY); }
        }

        /// <summary>
        /// The anchor decides how much of the size change lies before the old area on each axis:
        /// left anchors none, middle ones half, right ones all; on Y, bottom anchors none, middle
        /// half, top all. Integer division truncates toward zero, so a growth of 3 gives 1.
        /// </summary>
        protected void CalculateAdjustLengths(int oldWidth, int oldHeight, int newWidth, int newHeight, out int beforeX, out int beforeY, Anchor anchor)
        {
            if (anchor == Anchor.Center || anchor == Anchor.Top || anchor == Anchor.Bottom)
            {
                beforeX = (newWidth - oldWidth) / 2;

                if (anchor == Anchor.Center)
                    beforeY = (newHeight - oldHeight) / 2;
                else if (anchor == Anchor.Top)
                    beforeY = (newHeight - oldHeight);
                else
                    beforeY = 0;
            }
            else if (anchor == Anchor.BottomLeft || anchor == Anchor.Left || anchor == Anchor.TopLeft)
            {
                beforeX = 0;
                if (anchor == Anchor.BottomLeft)
                    beforeY = 0;
                else if (anchor == Anchor.Left)
                    beforeY = (newHeight - oldHeight) / 2;
                else
                    beforeY = (newHeight - oldHeight);
            }
            else
            {
                beforeX = (newWidth - oldWidth);
                if (anchor == Anchor.BottomRight)
                    beforeY = 0;
                else if (anchor == Anchor.Right)
                    beforeY = (newHeight - oldHeight) / 2;
                else
                    beforeY = (newHeight - oldHeight);
            }

            // Example: resizing 10x10 to 14x20 anchored at Center gives 2 and 5 before this step,
            // so -2 and -5 are returned; shrinking flips the signs.
            beforeX = -beforeX;       // Needs to be negative
            beforeY = -beforeY;
        }
    }
}
