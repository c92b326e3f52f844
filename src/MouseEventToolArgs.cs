/*
 * Mouse event copy carrying the same button, clicks, position and wheel delta, plus an IsHandled
 * flag that starts false.
 */
using System.Windows.Forms;

namespace ToolFramework
{
	public class MouseEventToolArgs : MouseEventArgs
	{
		public MouseEventToolArgs( MouseEventArgs e )
			: base( e.Button, e.Clicks, e.X, e.Y, e.Delta )
		{
		}

		bool m_isHandled = false;
		public bool IsHandled
		{
			get { return m_isHandled; }
			set { m_isHandled = value; }
		}
	}
}
