/*
 * Provides the geometry for editing a rectangle, or a circle through its bounding square, with
 * eight edge and corner handles plus a move area. FindResizeHandle hit-tests a point against the
 * handle boxes and then the body, and GetCursor maps the result to a mouse cursor. DoEdit then
 * applies a drag delta to a position and size. DrawResizeBoxes renders the same handle boxes that
 * hit-testing uses, because both take them from GetResizeBox. The edit math treats the position as
 * the bottom-left corner, with Y growing toward the north edge, and positions are multiplied by a
 * per-axis scale before being compared or drawn.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;

namespace ToolFramework
{
	public class Resize
	{
		public enum EditHandle
		{
			None,
			Move,
			ResizeN,
			ResizeNE,
			ResizeE,
			ResizeSE,
			ResizeS,
			ResizeSW,
			ResizeW,
			ResizeNW
		};
		public static bool IsResizeHandle( EditHandle handle )
		{
			// This test depends on the eight resize values being declared contiguously from
			// ResizeN to ResizeNW; inserting another value between them would change its result.
			return (handle >= EditHandle.ResizeN && handle <= EditHandle.ResizeNW);
		}
		public static System.Windows.Forms.Cursor GetCursor( EditHandle handle )
		{
			// Opposite handles share a cursor because they resize along the same axis; None and
			// any unlisted value fall back to the arrow.
			switch ( handle )
			{
				case( EditHandle.Move )					: return System.Windows.Forms.Cursors.Hand;
				case( EditHandle.ResizeN )				:
				case( EditHandle.ResizeS )				: return System.Windows.Forms.Cursors.SizeNS;
				case( EditHandle.ResizeNE )				:
				case( EditHandle.ResizeSW )				: return System.Windows.Forms.Cursors.SizeNESW;
				case( EditHandle.ResizeE )				:
				case( EditHandle.ResizeW )				: return System.Windows.Forms.Cursors.SizeWE;
				case( EditHandle.ResizeSE )				:
				case( EditHandle.ResizeNW )				: return System.Windows.Forms.Cursors.SizeNWSE;
				default									: return System.Windows.Forms.Cursors.Arrow;
			}
		}
		/// <summary>
		/// Returns the edited rectangle through the out parameters. Every resize case truncates the
		/// delta components to int, while Move adds the raw float delta.
		/// </summary>
		public static void DoEdit( EditHandle handle, Microsoft.DirectX.Vector2 delta, Microsoft.DirectX.Vector2 pos, System.Drawing.Size size, out Microsoft.DirectX.Vector2 newPos, out System.Drawing.Size newSize )
		{
			switch( handle )
			{
				case EditHandle.Move					: newSize = size;
														  newPos = pos + delta;
														  break;
				// The north, north-east and east handles move only the top or right edge, so the
				// anchor position stays put and the size changes, floored at zero.
				case EditHandle.ResizeN					: newSize = new System.Drawing.Size( size.Width, Math.Max(0, size.Height + (int)delta.Y) );
														  newPos = pos;
														  break;
				case EditHandle.ResizeNE				: newSize = new System.Drawing.Size( Math.Max(0, size.Width + (int)delta.X), Math.Max(0, size.Height + (int)delta.Y) );
														  newPos = pos;
														  break;
				case EditHandle.ResizeE					: newSize = new System.Drawing.Size( Math.Max(0, size.Width + (int)delta.X), size.Height );
														  newPos = pos;
														  break;
				case EditHandle.ResizeSE				:
				{
					// The bottom edge follows the drag: with height 10 and dy 4, the height
					// becomes 6 and pos.Y rises by 4, while a dy of 15 is clamped to 10 and gives
					// height 0.
					delta = new Vector2( Math.Max(-size.Width, (int)delta.X), Math.Min(size.Height, (int)delta.Y) );	// Don't allow to shrink below zero size
					newSize = new System.Drawing.Size( size.Width + (int)delta.X, size.Height - (int)delta.Y );
					newPos = pos + new Vector2( 0.0f, (int)delta.Y );
					break;
				}
				case EditHandle.ResizeS					:
				{
					// X is zeroed, so pos moves only vertically by the clamped amount.
					delta = new Vector2( 0, Math.Min(size.Height, (int)delta.Y) );										// Don't allow to shrink below zero size
					newSize = new System.Drawing.Size( size.Width, size.Height - (int)delta.Y );
					newPos = pos + delta;
					break;
				}
				case EditHandle.ResizeSW				:
				{
					// Both the left and bottom edges follow the drag, so pos moves by the whole
					// clamped delta: width 8 with dx 3 gives width 5 and pos.X + 3.
					delta = new Vector2( Math.Min(size.Width, (int)delta.X), Math.Min(size.Height, (int)delta.Y) );		// Don't allow to shrink below zero size
					newSize = new System.Drawing.Size( size.Width - (int)delta.X, size.Height - (int)delta.Y );
					newPos = pos + delta;
					break;
				}
				case EditHandle.ResizeW					:
				{
					delta = new Vector2( Math.Min(size.Width, (int)delta.X), 0 );										// Don't allow to shrink below zero size
					newSize = new System.Drawing.Size( size.Width - (int)delta.X, size.Height );
					newPos = pos + delta;
					break;
				}
				case EditHandle.ResizeNW				:
				{
					// The left edge follows the drag in X, while the top edge changes only the
					// height, so pos moves in X alone.
					delta = new Vector2( Math.Min(size.Width, (int)delta.X), Math.Max(-size.Height, (int)delta.Y) );	// Don't allow to shrink below zero size
					newSize = new System.Drawing.Size( size.Width - (int)delta.X, size.Height + (int)delta.Y );
					newPos = pos + new Vector2( (int)delta.X, 0 );
					break;
				}
				// None leaves the rectangle unchanged.
				default									: newPos = pos;
														  newSize = size;
														  break;
			}
		}
		/// <summary>
		/// This circle overload hit-tests the bounding square of the centre and radius. The radius
		/// is truncated before doubling, so a radius of 2.7 gives a 4-unit square.
		/// </summary>
		public static EditHandle FindResizeHandle( Microsoft.DirectX.Vector2 origin, float radius, Microsoft.DirectX.Vector2 pos, Microsoft.DirectX.Vector2 scale, ToolCamera camera )
		{
			return FindResizeHandle( new System.Drawing.Point((int)(origin.X - radius), (int)(origin.Y - radius)), new System.Drawing.Size((int)radius*2, (int)radius*2), pos, scale, camera );
		}
		/// <summary>
		/// Tests the handles in a fixed order and returns the first hit. The handles are checked
		/// before the body, so a point on both picks the handle, and Move wins only when no handle
		/// matches.
		/// </summary>
		public static EditHandle FindResizeHandle( Point origin, Size size, Vector2 pos, Vector2 scale, ToolCamera camera )
		{
			Vector2 from, to;
			GetResizeBox( EditHandle.ResizeN, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeN;
			GetResizeBox( EditHandle.ResizeNE, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeNE;
			GetResizeBox( EditHandle.ResizeE, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeE;
			GetResizeBox( EditHandle.ResizeSE, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeSE;
			GetResizeBox( EditHandle.ResizeS, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeS;
			GetResizeBox( EditHandle.ResizeSW, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeSW;
			GetResizeBox( EditHandle.ResizeW, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeW;
			GetResizeBox( EditHandle.ResizeNW, camera, origin, size, scale, out from, out to );
			if ( TestResizeBox( pos, scale, from, to ) )
				return EditHandle.ResizeNW;
			if ( TestMove( origin, size, pos, scale ) )
				return EditHandle.Move;
			return EditHandle.None;
		}
		private static bool TestResizeBox( Vector2 pos, Vector2 scale, Vector2 fromPos, Vector2 toPos )
		{
			// Grows the box by one unit on every side and snaps it outward to whole units before
			// scaling. For example, from (3.4, 2) and to (5.2, 4) become X 2..7 and Y 1..5.
			fromPos.X = (float)Math.Floor(fromPos.X - 1) * scale.X;
			fromPos.Y = (float)Math.Floor(fromPos.Y - 1) * scale.Y;

			toPos.X = (float)Math.Ceiling(toPos.X + 1) * scale.X;
			toPos.Y = (float)Math.Ceiling(toPos.Y + 1) * scale.Y;

			// The edges are inclusive, and only the box is scaled here, so pos must already be in
			// scaled units.
			return (pos.X >= fromPos.X && pos.Y >= fromPos.Y && pos.X <= toPos.X && pos.Y <= toPos.Y );
		}
		private static bool TestMove( System.Drawing.Point origin, System.Drawing.Size size, Microsoft.DirectX.Vector2 pos, Microsoft.DirectX.Vector2 scale )
		{
			// Tests the body in scaled coordinates with inclusive edges; unlike the handle boxes,
			// no margin is added.
			float x0 = origin.X * scale.X;
			float y0 = origin.Y * scale.Y;
			float width = size.Width * scale.X;
			float height = size.Height * scale.Y;
			return ( pos.X >= x0 && pos.X <= x0 + width && pos.Y >= y0 && pos.Y <= y0 + height );
		}
		public static void DrawResizeBoxes( Microsoft.DirectX.Vector2 pos, Microsoft.DirectX.Vector2 size, Microsoft.DirectX.Vector2 scale, Tools.ToolRenderContext context )
		{
			// Truncates the float position and size to whole units before drawing.
			DrawResizeBoxes( new Point((int)pos.X, (int)pos.Y), new Size((int)size.X, (int)size.Y), scale, context );
		}
		public static void DrawResizeBoxes( Microsoft.DirectX.Vector2 pos, float radius, Microsoft.DirectX.Vector2 scale, Tools.ToolRenderContext context )
		{
			// Uses the same truncated bounding square as the circle overload of FindResizeHandle.
			DrawResizeBoxes( new Point((int)(pos.X - radius), (int)(pos.Y - radius)), new Size((int)radius*2, (int)radius*2), scale, context );
		}
		public static void DrawResizeBoxes( Point pos, Size size, Vector2 scale, Tools.ToolRenderContext context )
		{
			Vector2 from, to;
			// Draws the same eight boxes that FindResizeHandle tests, without the one-unit margin
			// that the hit test adds.
			GetResizeBox( EditHandle.ResizeN, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeNE, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeE, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeSE, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeS, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeSW, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeW, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
			GetResizeBox( EditHandle.ResizeNW, context.Camera, pos, size, scale, out from, out to );
			DrawResizeBox( from, to, scale, context );
		}
		private static void DrawResizeBox( Vector2 fromPos, Vector2 toPos, Vector2 scale, Tools.ToolRenderContext context )
		{
			// Scales the corners and the context offset alike. It then draws a white outline one
			// scaled unit larger and fills black inside it, leaving a white rim.
			fromPos.X *= scale.X;
			fromPos.Y *= scale.Y;
			toPos.X *= scale.X;
			toPos.Y *= scale.Y;
			Vector2 deviceOffset = context.Offset;
			deviceOffset.X *= scale.X;
			deviceOffset.Y *= scale.Y;
			Vector2 border = new Vector2(1f * scale.X, 1f * scale.Y);
			context.DrawRectangle( fromPos + deviceOffset - border, toPos + deviceOffset + border, Color.White );
			context.FillRectangle( fromPos + deviceOffset, toPos + deviceOffset, Color.Black );
		}
		private static void GetResizeBox( EditHandle handle, ToolCamera camera, Point pos, Size size, Vector2 scale, out Vector2 fromPos, out Vector2 toPos )
		{
			// The handle size comes from a fixed 6-pixel screen offset converted through the
			// camera and divided by scale, so it is set in screen terms rather than by the
			// rectangle's size.
			Vector2 delta = camera.ScreenDeltaToLevelDelta(new Point(6, -6));
			delta.X /= scale.X;
			delta.Y /= scale.Y;
			// None and Move match no case, leaving a box that runs from the origin to delta.
			fromPos = Vector2.Empty;
			switch( handle )
			{
				// Each case sets the box's starting corner. N and S are centred horizontally and E
				// and W vertically; north-side boxes end at the top edge, east-side boxes end at
				// the right edge, and south-side boxes start at the bottom edge. Halving the size
				// uses integer division, so a width of 11 centres on 5.
				case EditHandle.ResizeN	: fromPos = new Vector2( pos.X + size.Width / 2 - delta.X / 2.0f, pos.Y + size.Height - delta.Y ); break;
				case EditHandle.ResizeNE	: fromPos = new Vector2( pos.X + size.Width - delta.X, pos.Y + size.Height - delta.Y ); break;
				case EditHandle.ResizeE	: fromPos = new Vector2( pos.X + size.Width - delta.X, pos.Y + size.Height / 2 - delta.Y / 2.0f ); break;
				case EditHandle.ResizeSE	: fromPos = new Vector2( pos.X + size.Width - delta.X, pos.Y ); break;
				case EditHandle.ResizeS	: fromPos = new Vector2( pos.X + size.Width / 2 - delta.X / 2.0f, pos.Y ); break;
				case EditHandle.ResizeSW	: fromPos = new Vector2( pos.X, pos.Y ); break;
				case EditHandle.ResizeW	: fromPos = new Vector2( pos.X, pos.Y + size.Height / 2 - delta.Y / 2.0f ); break;
				case EditHandle.ResizeNW	: fromPos = new Vector2( pos.X, pos.Y + size.Height - delta.Y ); break;
			}
			toPos = fromPos + delta;
		}

		/// <summary>
		/// Scales only the position, then multiplies the size by scale too, drawing a translucent
		/// grey fill (alpha 80) outlined in black.
		/// </summary>
		public static void DrawPreview( Vector2 pos, Size size, Vector2 scale, Tools.ToolRenderContext context )
		{
			pos.X *= scale.X;
			pos.Y *= scale.Y;
			float width = size.Width * scale.X;
			float height = size.Height * scale.Y;
			// Fill
			context.FillRectangle( pos, pos + new Vector2(width, height), Color.FromArgb(80, Color.LightGray) );
			// Border
			context.DrawRectangle( pos, pos + new Vector2(width, height), Color.Black );
		}
	};
}
