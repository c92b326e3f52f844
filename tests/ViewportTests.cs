/*
 * Tests the viewport tools (cameras, the select tool, the resize tool and its handles, snapping
 * and linear constraints) by calling their mouse, key and render methods directly.
 * RecordingContext turns each draw call into a line of the form kind x0,y0 x1,y1 mode, so a test
 * can check both where an item was drawn and in which render mode. Items, boxes and resize
 * commands are small local types. Moves, resizes and deletes go through the document's command
 * stack, so tests can undo them. Modifier keys are held with HeldKeys, which needs an X display
 * and xdotool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using ToolFramework.ToolCommands;
using ToolFramework.Tools;
using Xunit;

namespace ToolFramework.Tests
{
	/// <summary>
	/// Writes each draw call as a line, so a test can read what a tool rendered.
	/// </summary>
	public class RecordingContext : ToolRenderContext
	{
		/// <summary>
		/// One entry per draw call, in call order. Colours are not recorded.
		/// </summary>
		public List<string> Calls = new List<string>();
		public RecordingContext() {}
		/// <summary>
		/// Copies offset, render mode and camera from the other context, as the plumbing test
		/// checks.
		/// </summary>
		public RecordingContext( ToolRenderContext other ) : base( other ) {}
		/// <summary>
		/// The current RenderMode goes last on each line, so tests can tell selected, dragged and
		/// preselected drawing apart.
		/// </summary>
		void Add( string what, Vector2 p0, Vector2 p1 ) { Calls.Add( string.Format( "{0} {1},{2} {3},{4} {5}", what, p0.X, p0.Y, p1.X, p1.Y, RenderMode ) ); }
		public override void DrawRectangle( Vector2 p0, Vector2 p1, Color clr ) { Add( "rect", p0, p1 ); }
		public override void FillRectangle( Vector2 p0, Vector2 p1, Color clr ) { Add( "fill", p0, p1 ); }
		public override void DrawLine( Vector2 p0, Vector2 p1, Color clr ) { Add( "line", p0, p1 ); }
		/// <summary>
		/// A circle records its centre and then its radius twice, where a rectangle's second point
		/// would go.
		/// </summary>
		public override void DrawCircle( Vector2 p0, float radius, Color clr ) { Add( "circle", p0, new Vector2( radius, radius ) ); }
	}

	public class ViewportTests
	{
		/// <summary>
		/// Screen coordinates, left button, one click.
		/// </summary>
		static MouseEventToolArgs Mouse( int x, int y )
		{
			return new MouseEventToolArgs( new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 ) );
		}

		/// <summary>
		/// The control is 200 x 100, so at zoom z the camera shows 200 / z by 100 / z level units.
		/// </summary>
		static ControlLevelCamera Camera( float zoom = 1 )
		{
			ControlLevelCamera camera = new ControlLevelCamera( new Control { Size = new Size( 200, 100 ) } );
			camera.Zoom = zoom;
			return camera;
		}

		class Box
		{
			public Point Position = new Point( 10, 10 );
			public Size Size = new Size( 20, 20 );
		}

		class BoxResizeCommand : ResizeCommand
		{
			public readonly Point NewPos, OldPos;
			public readonly Size NewSize, OldSize;
			readonly Box m_box;
			/// <summary>
			/// The old position and size are captured when the command is built, so Undo restores
			/// the box as it was before the command was made.
			/// </summary>
			public BoxResizeCommand( Box box, Point pos, Size size ) { m_box = box; OldPos = box.Position; OldSize = box.Size; NewPos = pos; NewSize = size; }
			public override void Do() { m_box.Position = NewPos; m_box.Size = NewSize; }
			public override void Undo() { m_box.Position = OldPos; m_box.Size = OldSize; }
			public override string Description { get { return "Resize"; } }
		}

		class BoxResizeTool : ResizeTool<TestDoc, RecordingContext>
		{
			public readonly Box Box = new Box();
			readonly ToolCamera m_camera;
			public BoxResizeTool( TestDoc doc, ToolCamera camera ) : base( doc ) { m_camera = camera; }
			public override string Name { get { return "Resize"; } }
			/// <summary>
			/// No snapping, so dragged positions reach the command unchanged.
			/// </summary>
			protected override Vector2 Snap( Vector2 levelPos ) { return levelPos; }
			/// <summary>
			/// The new position is truncated to whole numbers for the Point.
			/// </summary>
			protected override ResizeCommand ResizeCommand( Vector2 newPos, Size newSize ) { return new BoxResizeCommand( Box, new Point( (int)newPos.X, (int)newPos.Y ), newSize ); }
			protected override Point Position { get { return Box.Position; } }
			protected override Size Size { get { return Box.Size; } }
			protected override ToolCamera Camera { get { return m_camera; } }
		}

		[Fact]
		public void ResizeTool_DragMovesByTheDeltaFromThePress()
		{
			TestDoc doc = new TestDoc();
			BoxResizeTool tool = new BoxResizeTool( doc, Camera() );
			// The press at (20, 20) is the box's centre, which the handle theory below maps to
			// Move. The drag to (25, 22) moves the box by (5, 2), from (10, 10) to (15, 12), and
			// leaves its size alone.
			tool.OnMouseDown( new Vector2( 20, 20 ), Mouse( 0, 0 ) );
			tool.OnMouseMove( new Vector2( 25, 22 ), Mouse( 0, 0 ) );
			tool.OnMouseUp( new Vector2( 25, 22 ), Mouse( 0, 0 ) );
			Assert.Equal( new Point( 15, 12 ), tool.Box.Position );
			Assert.Equal( new Size( 20, 20 ), tool.Box.Size );
		}

		[Fact]
		public void Cameras_ConvertPointsAndDeltasBothWays()
		{
			ControlLevelCamera camera = Camera( 2 );
			camera.CentreAt( new Vector2( 10, 5 ) );
			// Zoom 2 centred at (10, 5): screen x 150 is 50 pixels right of the view centre,
			// giving 50 / 2 + 10 = 35. Screen y 20 is 30 pixels above the centre, giving 30 / 2 +
			// 5 = 20, so level y grows upward.
			Assert.Equal( new Vector2( 35, 20 ), camera.ScreenToLevel( new Point( 150, 20 ) ) );
			Assert.Equal( new Point( 150, 20 ), camera.LevelToScreen( new Vector2( 35, 20 ) ) );
			// Deltas are scaled by 1 / zoom and have y flipped: (4, 6) becomes (2, -3), and the
			// reverse conversion maps it back.
			Assert.Equal( new Vector2( 2, -3 ), camera.ScreenDeltaToLevelDelta( new Point( 4, 6 ) ) );
			Assert.Equal( new Point( 4, 6 ), camera.LevelDeltaToScreenDelta( new Vector2( 2, -3 ) ) );
			Assert.Equal( 100f, camera.Width );
			Assert.Equal( 50f, camera.Height );
			// Reset puts the zoom back to 1 and the position to Vector2.Empty.
			camera.Reset();
			Assert.Equal( 1f, camera.Zoom );
			Assert.Equal( Vector2.Empty, camera.Position );
		}

		/// <summary>
		/// A rectangle in level space. A point pick measures the distance to it; a band box takes
		/// it only when it covers it whole.
		/// </summary>
		public class Item : SimpleSelection.ISelectable
		{
			public string Name;
			public PointF Position { get; set; }
			public SizeF Size { get; set; } = new SizeF( 10, 10 );
			public bool CanMove { get; set; } = true;
			public bool CanDuplicate { get { return true; } }
			public bool IsSelectable { get; set; } = true;
			public int SelectPriority { get; set; }

			/// <summary>
			/// A rectangle with any extent is a band box: the item counts only when fully covered
			/// (0) and otherwise never (float.MaxValue). A zero-size rectangle is a point, and the
			/// result is its distance to the item's bounds, 0 inside. For example, the point (11,
			/// 5) against bounds 0..10 gives dx = 1 and dy = 0, so distance 1.
			/// </summary>
			public float IntersectDistance( RectangleF rect )
			{
				RectangleF bounds = new RectangleF( Position, Size );
				if ( rect.Width > 0 || rect.Height > 0 )
					return rect.Contains( bounds ) ? 0 : float.MaxValue;
				float dx = Math.Max( Math.Max( bounds.Left - rect.X, rect.X - bounds.Right ), 0 );
				float dy = Math.Max( Math.Max( bounds.Top - rect.Y, rect.Y - bounds.Bottom ), 0 );
				return (float)Math.Sqrt( dx * dx + dy * dy );
			}

			/// <summary>
			/// The move is made as an EditObjectCommand on Position, so it goes on the document's
			/// undo stack.
			/// </summary>
			public ToolCommand MoveSelection( float deltaX, float deltaY, ICollection<SimpleSelection.ISelectable> selection, ToolDocument doc )
			{
				return new EditObjectCommand( this, "Position", new PointF( Position.X + deltaX, Position.Y + deltaY ) );
			}

			public void MoveAndResize( float deltaWidth, float deltaHeight, float deltaX, float deltaY ) {}

			/// <summary>
			/// The context offset is added, which is how a drag or duplicate preview draws the item
			/// at its shifted place.
			/// </summary>
			public void RenderSelectable( ToolRenderContext cxt )
			{
				Vector2 p0 = new Vector2( Position.X, Position.Y ) + cxt.Offset;
				cxt.DrawRectangle( p0, p0 + new Vector2( Size.Width, Size.Height ), Color.White );
			}
		}

		class SelectTool : SimpleSelectTool<TestDoc, RecordingContext>
		{
			public readonly List<Item> Items = new List<Item>();
			public Vector2 Duplicated;
			public SelectTool( TestDoc doc, ToolCamera camera, params Item[] items ) : base( doc, camera, new SimpleSelection() ) { Items.AddRange( items ); }
			public override string Name { get { return "Select"; } }
			public override IEnumerable<SimpleSelection.ISelectable> Selectables { get { return Items; } }
			/// <summary>
			/// All selected items are removed by one command, so a single undo brings them all
			/// back.
			/// </summary>
			protected override void DeleteSelection()
			{
				MultiListRemoveCommand cmd = new MultiListRemoveCommand();
				foreach ( SimpleSelection.ISelectable item in SimpleSelection.Selection )
					cmd.AddGenericNode( (Item)item, Items );
				Document.Do( cmd );
			}
			/// <summary>
			/// Only the offset is recorded. Nothing is copied, so the tests can check that a Ctrl
			/// drag leaves the original in place.
			/// </summary>
			protected override void DuplicateSelection( Vector2 deltaOffset ) { Duplicated = deltaOffset; }

			// Level (0, 0) is the centre (100, 50) of the 200 x 100 view at zoom 1.
			public MouseEventToolArgs Down( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseDown( new Vector2( x, y ), e ); return e; }
			public MouseEventToolArgs Move( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseMove( new Vector2( x, y ), e ); return e; }
			public MouseEventToolArgs Up( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseUp( new Vector2( x, y ), e ); return e; }
			/// <summary>
			/// The cast truncates, so only whole-number level points map exactly to screen pixels.
			/// </summary>
			MouseEventToolArgs At( float x, float y ) { return Mouse( 100 + (int)x, 50 - (int)y ); }
		}

		static string Names( IEnumerable<SimpleSelection.ISelectable> items )
		{
			List<string> names = new List<string>();
			// Each selectable is cast to Item, and names are joined in the order the selection
			// gives them.
			foreach ( Item item in items )
				names.Add( item.Name );
			return string.Join( ",", names );
		}

		[Fact]
		public void SelectTool_ClickDragNudgeAndDelete()
		{
			TestDoc doc = new TestDoc();
			Item a = new Item { Name = "a" }, b = new Item { Name = "b", Position = new PointF( 30, 0 ) };
			SelectTool tool = new SelectTool( doc, Camera(), a, b );
			tool.Activate();

			// The hover point is 2 units from a (0..10) and 18 from b (30..40), so a becomes the
			// preselection.
			tool.Move( 12, 5 );
			Assert.Equal( "a", Names( tool.SimpleSelection.Preselection ) );
			Assert.True( tool.Down( 12, 5 ).IsHandled );
			Assert.True( tool.Up( 12, 5 ).IsHandled );
			Assert.Equal( "a", Names( tool.SimpleSelection.Selection ) );

			// Pressing on the now-selected a and dragging 20 units to the right.
			tool.Down( 5, 5 );
			tool.Move( 15, 5 );
			tool.Move( 25, 5 );
			RecordingContext cxt = new RecordingContext();
			tool.Render( cxt );
			// During the drag, the moving copy is drawn first in Dragging mode, shifted by 20,
			// while a still draws at its old place as Selected. The context offset is back to
			// empty after rendering.
			Assert.Equal( new[] { "rect 20,0 30,10 Dragging", "rect 0,0 10,10 Selected", "rect 30,0 40,10 Normal" }, cxt.Calls );
			Assert.Equal( Vector2.Empty, cxt.Offset );
			tool.Up( 25, 5 );
			// Releasing applies the move through a command, so Undo puts a back at (0, 0).
			Assert.Equal( new PointF( 20, 0 ), a.Position );
			doc.Undo();
			Assert.Equal( new PointF( 0, 0 ), a.Position );

			// Right nudges x by +1. Shift with Down nudges y by -10, since level y grows upward,
			// giving (1, -10).
			tool.OnKeyDown( new KeyEventArgs( Keys.Right ) );
			tool.OnKeyDown( new KeyEventArgs( Keys.Down | Keys.Shift ) );
			Assert.Equal( new PointF( 1, -10 ), a.Position );

			KeyEventArgs delete = new KeyEventArgs( Keys.Delete );
			// Delete is marked handled and removes the selected item, a, through DeleteSelection.
			tool.OnKeyDown( delete );
			Assert.True( delete.Handled );
			Assert.Equal( new[] { b }, tool.Items );
		}

		[Fact]
		public void SelectTool_PicksNearestThenPriorityThenSelected()
		{
			Item low = new Item { Name = "low" }, high = new Item { Name = "high", SelectPriority = 1 }, near = new Item { Name = "near", Position = new PointF( 10, 0 ) };
			SelectTool tool = new SelectTool( new TestDoc(), Camera(), low, high, near );
			// (11, 5) lies inside near (10..20), at distance 0, while low and high are 1 unit
			// away, so the nearest wins.
			tool.Down( 11, 5 );
			tool.Up( 11, 5 );
			Assert.Equal( "near", Names( tool.SimpleSelection.Selection ) );
			// (5, 5) is inside both low and high at distance 0, and high's SelectPriority of 1
			// breaks the tie.
			tool.Down( 5, 5 );
			tool.Up( 5, 5 );
			Assert.Equal( "high", Names( tool.SimpleSelection.Selection ) );

			high.SelectPriority = 0;
			tool.SimpleSelection.Clear();
			tool.SimpleSelection.Select( high );
			// With equal distance and priority, the item already selected is kept.
			tool.Down( 5, 5 );
			tool.Up( 5, 5 );
			Assert.Equal( "high", Names( tool.SimpleSelection.Selection ) );
			// (50, 40) is about 42 units from near and 50 from low and high. Clicking there
			// selects nothing and clears the selection.
			tool.Down( 50, 40 );
			tool.Up( 50, 40 );
			Assert.Empty( tool.SimpleSelection.Selection );
		}

		[Fact]
		public void SelectTool_BandBoxReplacesTheSelectionWithWhatItCovers()
		{
			Item a = new Item { Name = "a" }, b = new Item { Name = "b", Position = new PointF( 30, 0 ) }, c = new Item { Name = "c", Position = new PointF( 60, 0 ) };
			SelectTool tool = new SelectTool( new TestDoc(), Camera(), a, b, c );
			tool.SimpleSelection.Select( c );
			// A press on empty space starts a band box and is marked handled.
			Assert.True( tool.Down( -5, -5 ).IsHandled );
			tool.Move( 45, 15 );
			// The box from (-5, -5) to (45, 15) fully covers a (0..10) and b (30..40) but not c
			// (60..70).
			Assert.Equal( "a,b", Names( tool.SimpleSelection.Preselection ) );
			RecordingContext cxt = new RecordingContext { Offset = new Vector2( 7, 7 ) };
			tool.Render( cxt );
			// The band rectangle is drawn first and without the context's (7, 7) offset. Items are
			// drawn with it: a and b as Preselected, and c still Selected until release.
			Assert.Equal( "rect -5,-5 45,15 Normal", cxt.Calls[0] );
			Assert.Equal( new[] { "rect 7,7 17,17 Preselected", "rect 37,7 47,17 Preselected", "rect 67,7 77,17 Selected" }, cxt.Calls.GetRange( 1, 3 ) );
			Assert.True( tool.Up( 45, 15 ).IsHandled );
			// On release the band box replaces the selection, so c drops out and the preselection
			// empties.
			Assert.Equal( "a,b", Names( tool.SimpleSelection.Selection ) );
			Assert.Empty( tool.SimpleSelection.Preselection );

			tool.BandBoxing = false;
			tool.Down( -5, -5 );
			tool.Move( 45, 15 );
			// With BandBoxing off, the same drag preselects nothing.
			Assert.Empty( tool.SimpleSelection.Preselection );
		}

		[Fact]
		public void SelectTool_ShiftAddsAndRemovesCtrlDuplicatesAndSelectsAll()
		{
			TestDoc doc = new TestDoc();
			Item a = new Item { Name = "a" }, b = new Item { Name = "b", Position = new PointF( 30, 0 ) }, c = new Item { Name = "c", Position = new PointF( 60, 0 ) };
			SelectTool tool = new SelectTool( doc, Camera(), a, b, c );
			tool.Down( 5, 5 );
			tool.Up( 5, 5 );
			using ( new HeldKeys( "shift", Keys.Shift ) )
			{
				// With Shift held, clicking b adds it to a.
				tool.Down( 35, 5 );
				tool.Up( 35, 5 );
				Assert.Equal( "a,b", Names( tool.SimpleSelection.Selection ) );
				// A Shift press on the selected a followed by a drag removes a from the selection
				// and moves nothing.
				Assert.True( tool.Down( 5, 5 ).IsHandled );
				tool.Move( 25, 5 );
				tool.Up( 25, 5 );
				Assert.Equal( "b", Names( tool.SimpleSelection.Selection ) );
				Assert.Equal( new PointF( 0, 0 ), a.Position );

				// A Shift band box over all three keeps b and appends a and c, giving b, a, c.
				tool.Down( -5, -5 );
				tool.Move( 75, 15 );
				tool.Up( 75, 15 );
				Assert.Equal( "b,a,c", Names( tool.SimpleSelection.Selection ) );
				tool.Move( 65, 5 );
				// A context menu on a selected item keeps the whole selection while Shift is held.
				// Without Shift it selects just that item, c.
				tool.OnContextMenu( new Vector2( 65, 5 ) );
				Assert.Equal( "b,a,c", Names( tool.SimpleSelection.Selection ) );
			}
			tool.OnContextMenu( new Vector2( 65, 5 ) );
			Assert.Equal( "c", Names( tool.SimpleSelection.Selection ) );

			using ( new HeldKeys( "ctrl", Keys.Control ) )
			{
				// With Ctrl held, dragging c by 15 renders a Duplicating preview at 75..85.
				tool.Down( 65, 5 );
				tool.Move( 80, 5 );
				RecordingContext cxt = new RecordingContext();
				tool.Render( cxt );
				Assert.Equal( "rect 75,0 85,10 Duplicating", cxt.Calls[0] );
				tool.Up( 80, 5 );
				// On release DuplicateSelection gets the (15, 0) offset. c stays at (60, 0) and no
				// command goes on the stack.
				Assert.Equal( new Vector2( 15, 0 ), tool.Duplicated );
				Assert.Equal( new PointF( 60, 0 ), c.Position );
				Assert.False( doc.CommandStack.CanUndo );

				// Ctrl+A selects every item in Items order.
				tool.OnKeyDown( new KeyEventArgs( Keys.A | Keys.Control ) );
				Assert.Equal( "a,b,c", Names( tool.SimpleSelection.Selection ) );
			}
		}

		[Fact]
		public void SelectTool_ShortDragsAndFixedItemsMoveNothing()
		{
			TestDoc doc = new TestDoc();
			Item a = new Item { Name = "a" }, fixedItem = new Item { Name = "fixed", Position = new PointF( 30, 0 ), CanMove = false };
			SelectTool tool = new SelectTool( doc, Camera(), a, fixedItem );
			tool.Down( 5, 5 );
			// Dragging 7 units on each axis moves nothing, so this drag is too short to count.
			tool.Move( 12, 12 );
			tool.Up( 12, 12 );
			Assert.Equal( new PointF( 0, 0 ), a.Position );
			// The drag goes 20 units, but the release is at (7, 6), only (2, 1) from the press.
			// The release point decides, so nothing moves.
			tool.Down( 5, 5 );
			tool.Move( 25, 5 );
			tool.Up( 7, 6 );
			Assert.Equal( new PointF( 0, 0 ), a.Position );
			// fixed has CanMove false, so dragging it moves nothing, and no command of any of
			// these drags reaches the stack.
			tool.Down( 35, 5 );
			tool.Move( 55, 5 );
			tool.Up( 55, 5 );
			Assert.Equal( new PointF( 30, 0 ), fixedItem.Position );
			Assert.False( doc.CommandStack.CanUndo );

			// Activate hooks the tool to document changes. Select adds a to the selection that the
			// click on fixed left. Once a is not selectable, the next document change, even
			// DoNothing, drops it.
			tool.Activate();
			tool.SimpleSelection.Select( a );
			a.IsSelectable = false;
			doc.DoNothing( null );
			Assert.Equal( "fixed", Names( tool.SimpleSelection.Selection ) );
		}

		[Fact]
		public void ResizeTool_HandlesCursorDragAndRender()
		{
			TestDoc doc = new TestDoc();
			ControlLevelCamera camera = Camera();
			BoxResizeTool tool = new BoxResizeTool( doc, camera );
			// (20, 29) is near the top edge of the 10..30 box, so the cursor shows the north-south
			// resize shape. Far from the box it goes back to the arrow.
			tool.OnMouseMove( new Vector2( 20, 29 ), Mouse( 0, 0 ) );
			Assert.Equal( Cursors.SizeNS, Cursor.Current );
			tool.OnMouseMove( new Vector2( 60, 60 ), Mouse( 0, 0 ) );
			Assert.Equal( Cursors.Arrow, Cursor.Current );

			// Pressing at (29, 20) on the east edge and dragging 5 units right widens the box to
			// 25.
			tool.OnMouseDown( new Vector2( 29, 20 ), Mouse( 0, 0 ) );
			tool.OnMouseMove( new Vector2( 34, 25 ), Mouse( 0, 0 ) );
			RecordingContext cxt = new RecordingContext { Camera = camera };
			tool.Render( cxt );
			// The render makes 18 calls. Eight handles each draw an outline and a fill one unit
			// smaller, then the dragged box (10, 10)..(35, 30) is filled and outlined last.
			Assert.Equal( 18, cxt.Calls.Count );
			Assert.Equal( "rect 16,23 24,31 Normal", cxt.Calls[0] );
			Assert.Equal( "fill 17,24 23,30 Normal", cxt.Calls[1] );
			Assert.Equal( new[] { "fill 10,10 35,30 Normal", "rect 10,10 35,30 Normal" }, cxt.Calls.GetRange( 16, 2 ) );

			tool.OnMouseUp( new Vector2( 34, 25 ), Mouse( 0, 0 ) );
			// The release commits the 25 x 20 size, with the position unchanged. The undo text
			// comes from BoxResizeCommand.Description.
			Assert.Equal( new Size( 25, 20 ), tool.Box.Size );
			Assert.Equal( new Point( 10, 10 ), tool.Box.Position );
			Assert.Equal( "Undo Resize", doc.CommandStack.UndoDescription );
			doc.Undo();
			Assert.Equal( new Size( 20, 20 ), tool.Box.Size );

			// A press and release away from the box make no command, so the undone resize can
			// still be redone.
			tool.OnMouseDown( new Vector2( 60, 60 ), Mouse( 0, 0 ) );
			tool.OnMouseUp( new Vector2( 70, 70 ), Mouse( 0, 0 ) );
			Assert.True( doc.CommandStack.CanRedo );
		}

		[Theory]
		[InlineData( 20, 30, Resize.EditHandle.ResizeN )]
		[InlineData( 30, 30, Resize.EditHandle.ResizeNE )]
		[InlineData( 30, 20, Resize.EditHandle.ResizeE )]
		[InlineData( 30, 10, Resize.EditHandle.ResizeSE )]
		[InlineData( 20, 10, Resize.EditHandle.ResizeS )]
		[InlineData( 10, 10, Resize.EditHandle.ResizeSW )]
		[InlineData( 10, 20, Resize.EditHandle.ResizeW )]
		[InlineData( 10, 30, Resize.EditHandle.ResizeNW )]
		[InlineData( 20, 20, Resize.EditHandle.Move )]
		[InlineData( 40, 20, Resize.EditHandle.None )]
		public void FindResizeHandle_HitsEachHandleBeforeTheBody( float x, float y, Resize.EditHandle handle )
		{
			// The box spans 10..30 on both axes with level y upward. Corners and edge midpoints
			// are handles, N at y 30, the centre is Move, and (40, 20) hits nothing.
			Assert.Equal( handle, Resize.FindResizeHandle( new Point( 10, 10 ), new Size( 20, 20 ), new Vector2( x, y ), new Vector2( 1, 1 ), Camera() ) );
		}

		[Fact]
		public void FindResizeHandle_OverlappingBoxesGoInHandleOrder()
		{
			// On a 4 x 4 box the handle areas overlap, and the first match in handle order is
			// returned, N at the centre.
			Assert.Equal( Resize.EditHandle.ResizeN, Resize.FindResizeHandle( new Point( 0, 0 ), new Size( 4, 4 ), new Vector2( 2, 2 ), new Vector2( 1, 1 ), Camera() ) );
			Assert.Equal( Resize.EditHandle.ResizeNE, Resize.FindResizeHandle( new Point( 0, 0 ), new Size( 4, 4 ), new Vector2( -2.5f, 0 ), new Vector2( 1, 1 ), Camera() ) );
		}

		[Theory]
		[InlineData( Resize.EditHandle.ResizeSE, -15, 15, 10, 20, 0, 0 )]
		[InlineData( Resize.EditHandle.ResizeS, 0, 15, 10, 20, 10, 0 )]
		[InlineData( Resize.EditHandle.ResizeSW, 15, 15, 20, 20, 0, 0 )]
		[InlineData( Resize.EditHandle.ResizeW, 15, 0, 20, 10, 0, 10 )]
		[InlineData( Resize.EditHandle.ResizeNW, 15, -15, 20, 10, 0, 0 )]
		[InlineData( Resize.EditHandle.ResizeN, 0, -15, 10, 10, 10, 0 )]
		[InlineData( Resize.EditHandle.ResizeE, -3.7f, 0, 10, 10, 7, 10 )]
		public void DoEdit_ClampsTheSizeAtZero( Resize.EditHandle handle, float dx, float dy, float x, float y, int width, int height )
		{
			Vector2 pos;
			Size size;
			// Starting from (10, 10) at 10 x 10, dragging an edge past the opposite one clamps
			// that size to 0 and pins the position to the opposite edge. For example, SW with dx
			// 15 would put x at 25 with width -5, but gives x 20 and width 0.
			Resize.DoEdit( handle, new Vector2( dx, dy ), new Vector2( 10, 10 ), new Size( 10, 10 ), out pos, out size );
			Assert.Equal( new Vector2( x, y ), pos );
			Assert.Equal( new Size( width, height ), size );
		}

		/// <summary>
		/// Snaps the dragged vertex (1, 1) against two fixed neighbours.
		/// </summary>
		class VertexSnap : ConstraintSnapMode
		{
			public VertexSnap() : base( null ) {}
			/// <summary>
			/// Fixed neighbours of the dragged vertex, whose guides it snaps to.
			/// </summary>
			static readonly Vector2[] s_vertices = { new Vector2( 0, 0 ), new Vector2( 10, 4 ) };
			protected override Vector2[] GetVertices( SimpleSelection selection, ToolDocument doc, out Vector2 pt ) { pt = new Vector2( 1, 1 ); return s_vertices; }
		}

		[Fact]
		public void Snapping_DefaultAndConstraintGuides()
		{
			ControlLevelCamera camera = Camera( 10 );
			SelectTool tool = new SelectTool( new TestDoc(), camera );
			// The default snap mode returns end minus start, (4, 3) - (1, 1) = (3, 2), and leaves
			// positions unchanged.
			Assert.Equal( new Vector2( 3, 2 ), tool.SnapMode.SnapDelta( tool.SimpleSelection, camera, new Vector2( 1, 1 ), new Vector2( 4, 3 ) ) );
			Assert.Equal( new Vector2( 4, 3 ), tool.SnapMode.SnapPosition( tool.SimpleSelection, camera, new Vector2( 4, 3 ) ) );

			VertexSnap snap = new VertexSnap();
			tool.SnapMode = snap;
			RecordingContext cxt = new RecordingContext { Camera = camera };
			// Shift turns on constraint snapping. Without it, at 1126 and 1128, the snap mode acts
			// like the default one.
			using ( new HeldKeys( "shift", Keys.Shift ) )
			{
				Func<float, float, Vector2> drag = ( x, y ) => snap.SnapDelta( tool.SimpleSelection, camera, new Vector2( 50, 50 ), new Vector2( x, y ) );
				// Adding each result to the vertex (1, 1) gives (3, 0) on the horizontal through
				// (0, 0), (10, 2) on the vertical through (10, 4), (2, 2) on the diagonal through
				// (0, 0), and (10, 0) where the horizontal and the vertical meet.
				Assert.Equal( new Vector2( 2, -1 ), drag( 3, 0.2f ) );
				Assert.Equal( new Vector2( 9, 1 ), drag( 10.1f, 2 ) );
				Vector2 diagonal = drag( 2.1f, 1.9f );
				Assert.Equal( "1.000,1.000", string.Format( "{0:0.000},{1:0.000}", diagonal.X, diagonal.Y ) );
				Assert.Equal( new Vector2( 9, -1 ), drag( 9.8f, 0.3f ) );
				// Draws the guides of the last snap: a circle at the snapped point (10, 0) and the
				// lines checked below.
				snap.RenderSnap( cxt );
				// Given the point list (0, 5), the position (0.1, 1) snaps onto x 0.
				Assert.Equal( new Vector2( 0, 1 ), snap.SnapPosition( tool.SimpleSelection, camera, new Vector2( 0.1f, 1 ), new[] { new Vector2( 0, 5 ) } ) );
			}
			Assert.Contains( "circle 10,0 0.8,0.8 Normal", cxt.Calls );
			Assert.Contains( "line -10,0 10,0 Normal", cxt.Calls );
			Assert.Contains( "line 10,-5 10,5 Normal", cxt.Calls );
			Assert.Contains( "line -10,-10 10,10 Normal", cxt.Calls );
			Assert.Equal( new Vector2( 0.1f, 1 ), snap.SnapPosition( tool.SimpleSelection, camera, new Vector2( 0.1f, 1 ), new[] { new Vector2( 0, 5 ) } ) );

			Assert.Equal( new Vector2( 3, 2 ), snap.SnapDelta( tool.SimpleSelection, camera, new Vector2( 1, 1 ), new Vector2( 4, 3 ) ) );
			cxt.Calls.Clear();
			snap.RenderSnap( cxt );
			Assert.Empty( cxt.Calls );
			// Setting null does not leave the tool without a snap mode.
			tool.SnapMode = null;
			Assert.NotNull( tool.SnapMode );
		}

		[Fact]
		public void LinearConstraints_CombineMeasureAndProject()
		{
			// MakeXAxis(2) is the line y = 2 and MakeYAxis(3) the line x = 3. up is y = 2x + 1 and
			// down is y = -x + 4, so they meet at (1, 3). x with up gives 0.5, and up with y gives
			// 2 * 3 + 1 = 7.
			LinearConstraints.Constraint x = LinearConstraints.Constraint.MakeXAxis( 2 ), y = LinearConstraints.Constraint.MakeYAxis( 3 );
			LinearConstraints.Constraint up = LinearConstraints.Constraint.MakeLine( new Vector2( 0, 1 ), new Vector2( 1, 3 ) );
			LinearConstraints.Constraint down = LinearConstraints.Constraint.MakeLine( new Vector2( 0, 4 ), new Vector2( 1, 3 ) );
			Assert.Equal( new Vector2( 3, 2 ), LinearConstraints.Constraint.MakeConstraint( y, x ).P0 );
			Assert.Equal( new Vector2( 3, 2 ), LinearConstraints.Constraint.MakeConstraint( x, y ).P0 );
			Assert.Equal( new Vector2( 1, 3 ), LinearConstraints.Constraint.MakeConstraint( up, down ).P0 );
			Assert.Equal( new Vector2( 0.5f, 2 ), LinearConstraints.Constraint.MakeConstraint( x, up ).P0 );
			Assert.Equal( new Vector2( 3, 7 ), LinearConstraints.Constraint.MakeConstraint( up, y ).P0 );
			// Two equal axes combine to the same axis. Parallel axes or lines, such as up and y =
			// 2x, have no solution.
			Assert.Equal( LinearConstraints.Constraint.eConstraint.XAxis, LinearConstraints.Constraint.MakeConstraint( x, LinearConstraints.Constraint.MakeXAxis( 2 ) ).ConstraintType );
			Assert.False( LinearConstraints.Constraint.MakeConstraint( x, LinearConstraints.Constraint.MakeXAxis( 5 ) ).HasSolutions );
			Assert.False( LinearConstraints.Constraint.MakeConstraint( up, LinearConstraints.Constraint.MakeLine( new Vector2( 0, 0 ), new Vector2( 1, 2 ) ) ).HasSolutions );
			// A point lying on the line, 2 * 2 + 1 = 5, stays a point. A point off the line gives
			// no solution.
			Assert.Equal( new Vector2( 2, 5 ), LinearConstraints.Constraint.MakeConstraint( LinearConstraints.Constraint.MakePoint( new Vector2( 2, 5 ) ), up ).P0 );
			Assert.False( LinearConstraints.Constraint.MakeConstraint( up, LinearConstraints.Constraint.MakePoint( new Vector2( 0, 0 ) ) ).HasSolutions );

			ControlLevelCamera camera = Camera( 2 );
			LinearConstraints.Constraint flat = LinearConstraints.Constraint.MakeLine( new Vector2( 0, 0 ), new Vector2( 2, 0 ) );
			// The distance to the line y = 0 is 5 for (1, 5), not scaled by zoom 2, and the
			// closest point is the foot (1, 0).
			Assert.Equal( 5f, flat.Distance( new Vector2( 1, 5 ), camera ) );
			Assert.Equal( new Vector2( 1, 0 ), flat.ClosestPoint( new Vector2( 1, 5 ) ) );
			Assert.Equal( 1f, x.Distance( new Vector2( 9, 3 ), camera ) );
			Assert.Equal( new Vector2( 3, 9 ), y.ClosestPoint( new Vector2( 7, 9 ) ) );
			LinearConstraints.Constraint point = LinearConstraints.Constraint.MakePoint( new Vector2( 0, 0 ) );
			// A point constraint reports 0 for (3, 0) and 1 for (5, 0), three and five units away,
			// so short distances count as zero. Its closest point is always the point itself.
			Assert.Equal( 0f, point.Distance( new Vector2( 3, 0 ), camera ) );
			Assert.Equal( 1f, point.Distance( new Vector2( 5, 0 ), camera ) );
			Assert.Equal( new Vector2( 0, 0 ), point.ClosestPoint( new Vector2( 5, 0 ) ) );
		}

		class CountingTool : ITool<TestDoc, RecordingContext>
		{
			public int Changes;
			public CountingTool( TestDoc doc ) : base( doc ) {}
			public override string Name { get { return "Count"; } }
			/// <summary>
			/// Counts document change events the tool receives.
			/// </summary>
			protected override void OnDocChangedEvent( ToolDocument doc, ToolCommand cmd ) { Changes++; }
		}

		[Fact]
		public void ToolPlumbing_ActivationArgsAndRenderContext()
		{
			TestDoc doc = new TestDoc();
			CountingTool tool = new CountingTool( doc );
			// Only the change made while the tool is active is counted, so Changes ends at 1.
			// Activating a tool with a null document must not throw.
			doc.DoNothing( null );
			tool.Activate();
			doc.DoNothing( null );
			tool.Deactivate();
			doc.DoNothing( null );
			Assert.Equal( 1, tool.Changes );
			new CountingTool( null ).Activate();

			// New tool mouse arguments start unhandled.
			Assert.False( Mouse( 3, 4 ).IsHandled );

			ControlLevelCamera camera = Camera();
			RecordingContext parent = new RecordingContext { Offset = new Vector2( 1, 1 ), RenderMode = ToolRenderContext.eRenderMode.Selected, Camera = camera };
			RecordingContext child = new RecordingContext( parent );
			// AddOffset shifts the child and returns it, leaving the parent's offset alone, while
			// the render mode and camera carry over from the parent.
			Assert.Same( child, child.AddOffset( new Vector2( 2, 3 ) ) );
			Assert.Equal( new Vector2( 3, 4 ), child.Offset );
			Assert.Equal( new Vector2( 1, 1 ), parent.Offset );
			Assert.Equal( ToolRenderContext.eRenderMode.Selected, child.RenderMode );
			Assert.Same( camera, child.Camera );
		}
	}
}
