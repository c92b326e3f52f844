/*
 * Calls into a native host library through P/Invoke, which takes a window handle at Initialize and
 * is then driven through Resize, Update, Render and the mouse entry points. The drawing helpers do
 * not call native drawing directly: each one formats a script call as text and runs it through
 * ExecuteString. The public MouseButtons overloads translate WinForms buttons into the integer
 * codes that the private native mouse functions expect. SetTracebackHandler lets the native side
 * report messages back as managed strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace ToolFramework
{
	public class MOAIHost
	{
		#region dll dependency

		/// <summary>
		/// The platform loader resolves this library name on the first call to any import, so a
		/// missing file surfaces as a DllNotFoundException at that call.
		/// </summary>
		public const string MOAIHOST_DLL = "moaidll.dll";

		[DllImport(MOAIHOST_DLL)]
		public static extern void Initialize(IntPtr hWnd, string cmdline);

		[DllImport(MOAIHOST_DLL)]
		public static extern void Cleanup();

		[DllImport(MOAIHOST_DLL)]
		public static extern void Resize(int w, int h);

		[DllImport(MOAIHOST_DLL)]
		public static extern void Update(UInt32 ms);

		[DllImport(MOAIHOST_DLL)]
		public static extern void Render();
		#region input events

		[DllImport(MOAIHOST_DLL)]
		public static extern void OnMouseMove(int x, int y);

		/// <summary>
		/// These integer values are what the native OnMouseDown and OnMouseUp receive as their
		/// button argument.
		/// </summary>
		enum MouseButton
		{
			Left = 1,
			Middle = 2,
			Right = 3
		}
		/// <summary>
		/// This is private, so callers go through the MouseButtons overloads in the Helpers region.
		/// </summary>
		[DllImport(MOAIHOST_DLL)]
		static extern void OnMouseDown(int x, int y, int button);

		[DllImport(MOAIHOST_DLL)]
		static extern void OnMouseUp(int x, int y, int button);

		[DllImport(MOAIHOST_DLL)]
		public static extern void OnMouseWheel(int delta);

		#endregion

		#region c interface

		[DllImport(MOAIHOST_DLL)]
		public static extern void ExecuteString(string str);

		/// <summary>
		/// The native string arrives marshalled as an ANSI LPStr. The delegate instance passed to
		/// SetTracebackHandler must stay referenced for as long as native code may call it, because
		/// the marshalled function pointer is only valid while the delegate is alive.
		/// </summary>
		public delegate void TracekbackHandler([MarshalAs(UnmanagedType.LPStr)] string msg);
		[DllImport(MOAIHOST_DLL)]
		public static extern void SetTracebackHandler(TracekbackHandler fn);

		#endregion

		#endregion

		/// <summary>
		/// Colour channels are scaled from 0..255 to 0..1, so Color.FromArgb(255, 128, 0, 0) gives
		/// alpha 1 and red about 0.502. Numbers are formatted with the invariant culture, so the
		/// script call always gets a decimal point.
		/// </summary>
		public static void DrawRectangle(float x0, float y0, float x1, float y1, Color clr)
		{
			// Placeholders 0 to 3 take the two corner points, and 4 to 7 take red, green, blue and
			// alpha in that order.
			string command = string.Format(CultureInfo.InvariantCulture, "drawRectangle( {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7} )", x0, y0, x1, y1, clr.R / 255.0f, clr.G / 255.0f, clr.B / 255.0f, clr.A / 255.0f);
			ExecuteString(command);
		}
		/// <summary>
		/// The argument layout and colour scaling match DrawRectangle; only the script function
		/// name differs.
		/// </summary>
		public static void FillRectangle(float x0, float y0, float x1, float y1, Color clr)
		{
			string command = string.Format(CultureInfo.InvariantCulture, "fillRectangle( {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7} )", x0, y0, x1, y1, clr.R / 255.0f, clr.G / 255.0f, clr.B / 255.0f, clr.A / 255.0f);
			ExecuteString(command);
		}
		public static void DrawLine(float x0, float y0, float x1, float y1, Color clr)
		{
			string command = string.Format(CultureInfo.InvariantCulture, "drawLine( {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7} )", x0, y0, x1, y1, clr.R / 255.0f, clr.G / 255.0f, clr.B / 255.0f, clr.A / 255.0f);
			ExecuteString(command);
		}
		public static void DrawCircle(float cx, float cy, float radius, Color clr)
		{
			// There are seven values here: the centre, the radius, then the four scaled colour
			// channels.
			string command = string.Format(CultureInfo.InvariantCulture, "drawCircle( {0}, {1}, {2}, {3}, {4}, {5}, {6} )", cx, cy, radius, clr.R / 255.0f, clr.G / 255.0f, clr.B / 255.0f, clr.A / 255.0f);
			ExecuteString(command);
		}

		#region Helpers
		/// <summary>
		/// MouseButtons is a flags enum, so None, XButton1, XButton2 or a combined value matches no
		/// case and is not forwarded at all.
		/// </summary>
		public static void OnMouseUp(int x, int y, MouseButtons button)
		{
			switch (button)
			{
				case MouseButtons.Left:
					OnMouseUp(x, y, (int)MouseButton.Left);
					break;
				case MouseButtons.Middle:
					OnMouseUp(x, y, (int)MouseButton.Middle);
					break;
				case MouseButtons.Right:
					OnMouseUp(x, y, (int)MouseButton.Right);
					break;
			}			
		}
		public static void OnMouseDown(int x, int y, MouseButtons button)
		{
			switch (button)
			{
				case MouseButtons.Left:
					OnMouseDown(x, y, (int)MouseButton.Left);
					break;
				case MouseButtons.Middle:
					OnMouseDown(x, y, (int)MouseButton.Middle);
					break;
				case MouseButtons.Right:
					OnMouseDown(x, y, (int)MouseButton.Right);
					break;
			}
		}
		#endregion
	}
}
