/*
 * Lets the user move or resize one rectangular object by dragging handles, using a three-state
 * machine of idle, dragging and resizing. A left press on a handle records the handle and the
 * press point, each move updates a snapped offset, and the release turns that offset into a new
 * position and size and submits the subclass's command through Document.Do. While an edit is in
 * progress, Render previews the same result. Subclasses supply the object's position, size,
 * camera, snapping rule and command.
 */
using System.Drawing;
using Microsoft.DirectX;
using ToolFramework.ToolCommands;
using System.Windows.Forms;

namespace ToolFramework.Tools
{
	public abstract class ResizeTool<T, C> : ITool<T, C>
		where T : ToolDocument
		where C : ToolRenderContext
	{
		private enum eState
		{
			Null,
			Dragging,
			Resizing
		}

		/// <summary>
		/// Dragging and Resizing are handled alike below; it is the stored m_resizeHandle that
		/// tells Resize.DoEdit whether to move or resize.
		/// </summary>
		private eState m_state = eState.Null;
		private Resize.EditHandle m_resizeHandle;
		protected Vector2 m_dragDelta;
		protected Vector2 m_dragOrigin;
		/// <summary>
		/// Every Resize helper receives this unchanged; this class never changes it, so it stays at
		/// (1, 1) unless a subclass sets it.
		/// </summary>
		protected Vector2 m_scale = new Vector2( 1.0f, 1.0f );

		public ResizeTool( T doc )
			: base( doc )
		{
		}

		protected override void OnActivate()
		{
		}
		protected override void OnDeactivate()
		{
			m_state = eState.Null;
		}

		public override void OnMouseDown( Vector2 levelPos, MouseEventToolArgs e )
		{
			// Only a left press while idle starts an edit; a press away from every handle (None)
			// leaves the state at Null.
			if( m_state == eState.Null && e.Button == MouseButtons.Left )
			{
				m_resizeHandle = FindResizeHandle( levelPos );
				if( m_resizeHandle == Resize.EditHandle.Move )
				{
					m_state = eState.Dragging;
					m_dragOrigin = levelPos;
					m_dragDelta = Vector2.Empty;
				}
				else if( m_resizeHandle != Resize.EditHandle.None )
				{
					m_state = eState.Resizing;
					m_dragOrigin = levelPos;
					m_dragDelta = Vector2.Empty;
				}
			}
		}

		public override void OnMouseMove( Vector2 levelPos, MouseEventToolArgs e )
		{
			if( m_state == eState.Null )
			{
				Resize.EditHandle editMode = FindResizeHandle( levelPos );
				if( editMode == Resize.EditHandle.None )
				{
					Cursor.Current = Cursors.Arrow;
				}
				else
				{
					Cursor.Current = Resize.GetCursor( editMode );
				}
			}
			else
			{
				// The origin is the raw press point while the current point is snapped; if Snap
				// returns (24, 16) for an origin of (10, 10), the delta is (14, 6).
				m_dragDelta = Snap( levelPos ) - m_dragOrigin;
			}
		}

		public override void OnMouseUp( Vector2 levelPos, MouseEventToolArgs e )
		{
			// Any button's release ends the edit. A press and release with no movement still
			// submits a command, built from a zero delta.
			if( m_state == eState.Dragging || m_state == eState.Resizing )
			{
				m_state = eState.Null;

				Vector2 newPos;
				Size newSize;
				// This is the same DoEdit call that Render uses for its preview, so the committed
				// result matches what was drawn for the last delta.
				Resize.DoEdit( m_resizeHandle, m_dragDelta, PositionVector, Size, out newPos, out newSize );

				Document.Do( ResizeCommand( newPos, newSize ) );
			}
		}

		public override void Render( C context )
		{
			// When the size is empty, nothing is drawn, not even the handles.
			if( !Size.IsEmpty )
			{
				Resize.DrawResizeBoxes( Position, Size, m_scale, context );

				if( m_state != eState.Null )
				{
					Vector2 newPos;
					Size newSize;
					Resize.DoEdit( m_resizeHandle, m_dragDelta, PositionVector, Size, out newPos, out newSize );
					Resize.DrawPreview( newPos, newSize, m_scale, context );
				}
			}
		}

		protected abstract Vector2 Snap( Vector2 levelPos );

		private Resize.EditHandle FindResizeHandle( Vector2 levelPos )
		{
			return Resize.FindResizeHandle( Position, Size, levelPos, m_scale, Camera );
		}

		protected abstract ResizeCommand ResizeCommand( Vector2 newPos, Size newSize );

		protected abstract Point Position { get; }
		protected abstract Size Size { get; }
		protected abstract ToolCamera Camera { get; }

		private Vector2 PositionVector
		{
			get { return new Vector2( Position.X, Position.Y ); }
		}
	}
}
