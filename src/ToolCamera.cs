using System.Drawing;
using D3D = Microsoft.DirectX;


namespace ToolFramework
{
    // Camera base class. Most functions here are abstract. They are typically overridden for each viewport if the ToolContext supports multiple viewports
    public abstract class ToolCamera
    {
        //Camera Functions
        public void Reset()
        {
            // Zoom is set before Position so a derived Position setter sees the reset zoom.
            Zoom = 1;
            Position = new D3D.Vector2(0, 0);
        }

        /// <summary>
        /// Only moves the camera; zoom is left as it was.
        /// </summary>
        public void CentreAt(D3D.Vector2 pos)
        {
            Position = pos;
        }

        // Translate coordinates between game world units and pixel coordinates
        public abstract D3D.Vector2 ScreenToLevel(Point point);
        /// <summary>
        /// Derived cameras must keep these pairs as inverses of each other for a round trip to land
        /// on the same point.
        /// </summary>
        public abstract Point LevelToScreen(D3D.Vector2 point);
        public abstract D3D.Vector2 ScreenDeltaToLevelDelta(Point delta);
        public abstract Point LevelDeltaToScreenDelta(D3D.Vector2 delta);

        public abstract D3D.Vector2 Position
        {
            get;
            set;
        }

        public abstract float Width
        {
            get;        // Width of the viewport
        }

        public abstract float Height
        {
            get;        // Height of the viewport
        }

        public abstract float Zoom
        {
            get;        // Zoom factor
            set;
        }
    }
}
