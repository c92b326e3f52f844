using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;

namespace ToolFramework
{
	public class ControlLevelCamera : ToolCamera
	{
		public ControlLevelCamera(Control ctrl)
		{
			m_ctrl = ctrl;
		}

		/// <summary>
		/// Converts a point on the control to a translated level offset by our camera position.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override Vector2 ScreenToLevel(Point point)
		{
			// Screen Y grows downward and level Y upward, hence the sign flip; the control centre
			// maps to Position. E.g. a 200-wide control at zoom 2 maps x=150 to Position.X+25.
			float x = (point.X - (m_ctrl.ClientSize.Width / 2)) / Zoom + Position.X;
			float y = (-point.Y + (m_ctrl.ClientSize.Height / 2)) / Zoom + Position.Y;

			return new Vector2(x, y);
		}

		/// <summary>
		/// Converts a 2D level coordinate to a 2D screen coordinate.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override Point LevelToScreen(Vector2 point)
		{
			int x = (int)((point.X - Position.X) * Zoom) + m_ctrl.ClientSize.Width / 2;
			int y = (int)(-(point.Y - Position.Y) * Zoom) + m_ctrl.ClientSize.Height / 2;
			return new Point(x, y);
		}

		/// <summary>
		/// Converts a movement delta in 2D screen space to 2D level space.
		/// </summary>
		/// <param name="delta"></param>
		/// <returns></returns>
		public override Vector2 ScreenDeltaToLevelDelta(Point delta)
		{
			float x = delta.X / Zoom;
			// Y is negated because screen Y points down and level Y points up; e.g. a 4-pixel
			// downward drag at zoom 2 gives -2.
			float y = -delta.Y / Zoom; // convert screen space into level space.
			return new Vector2(x, y);
		}

		/// <summary>
		/// Converts a movement delta in 2D level space to 2D screen space.
		/// </summary>
		/// <param name="delta"></param>
		/// <returns></returns>
		public override Point LevelDeltaToScreenDelta(Vector2 delta)
		{
			int x = (int)(delta.X * Zoom);
			int y = (int)(-delta.Y * Zoom); // convert level space into screen space.
			return new Point(x, y);
		}

		/// <summary>
		/// Gets or sets the level offset position in level space.
		/// </summary>
		public override Vector2 Position
		{
			get { return m_position; }
			set { m_position = value; }
		}

		/// <summary>
		/// Gets the width of the camera in level space.
		/// </summary>
		public override float Width
		{
			get {
				// Uses the full control size, whereas the point conversions centre on ClientSize.
				return m_ctrl.Width / m_zoom;
			}
		}

		/// <summary>
		/// Gets the height of the camera in level space.
		/// </summary>
		public override float Height
		{
			get {
				return m_ctrl.Height / m_zoom;
			}
		}

		/// <summary>
		/// Gets or sets the current magnification level.
		/// </summary>
		public override float Zoom
		{
			get { return m_zoom; }
			set { m_zoom = value; }
		}

		Control m_ctrl;
		float m_zoom = 1.0f;
		Vector2 m_position = Vector2.Empty;
	}
}
