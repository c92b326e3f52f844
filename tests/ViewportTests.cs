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
		public List<string> Calls = new List<string>();
		public RecordingContext() {}
		public RecordingContext( ToolRenderContext other ) : base( other ) {}
		void Add( string what, Vector2 p0, Vector2 p1 ) { Calls.Add( string.Format( "{0} {1},{2} {3},{4} {5}", what, p0.X, p0.Y, p1.X, p1.Y, RenderMode ) ); }
		public override void DrawRectangle( Vector2 p0, Vector2 p1, Color clr ) { Add( "rect", p0, p1 ); }
		public override void FillRectangle( Vector2 p0, Vector2 p1, Color clr ) { Add( "fill", p0, p1 ); }
		public override void DrawLine( Vector2 p0, Vector2 p1, Color clr ) { Add( "line", p0, p1 ); }
		public override void DrawCircle( Vector2 p0, float radius, Color clr ) { Add( "circle", p0, new Vector2( radius, radius ) ); }
	}

	public class ViewportTests
	{
		static MouseEventToolArgs Mouse( int x, int y, MouseButtons button = MouseButtons.Left )
		{
			return new MouseEventToolArgs( new MouseEventArgs( button, 1, x, y, 0 ) );
		}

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
			protected override Vector2 Snap( Vector2 levelPos ) { return levelPos; }
			protected override ResizeCommand ResizeCommand( Vector2 newPos, Size newSize ) { return new BoxResizeCommand( Box, new Point( (int)newPos.X, (int)newPos.Y ), newSize ); }
			protected override Point Position { get { return Box.Position; } }
			protected override Size Size { get { return Box.Size; } }
			protected override ToolCamera Camera { get { return m_camera; } }
		}

		[Fact]
		public void ControlLevelCamera_LevelToScreenInvertsScreenToLevel()
		{
			ControlLevelCamera camera = Camera( 2 );
			Vector2 level = camera.ScreenToLevel( new Point( 150, 20 ) );
			Assert.Equal( new Vector2( 25, 15 ), level );
			Assert.Equal( new Point( 150, 20 ), camera.LevelToScreen( level ) );
		}

		[Fact]
		public void ResizeTool_DragMovesByTheDeltaFromThePress()
		{
			TestDoc doc = new TestDoc();
			BoxResizeTool tool = new BoxResizeTool( doc, Camera() );
			tool.OnMouseDown( new Vector2( 20, 20 ), Mouse( 0, 0 ) );
			tool.OnMouseMove( new Vector2( 25, 22 ), Mouse( 0, 0 ) );
			tool.OnMouseUp( new Vector2( 25, 22 ), Mouse( 0, 0 ) );
			Assert.Equal( new Point( 15, 12 ), tool.Box.Position );
			Assert.Equal( new Size( 20, 20 ), tool.Box.Size );
		}

		[Fact]
		public void J11_Cameras_ConvertPointsAndDeltasBothWays()
		{
			ControlLevelCamera camera = Camera( 2 );
			camera.CentreAt( new Vector2( 10, 5 ) );
			Assert.Equal( new Vector2( 35, 20 ), camera.ScreenToLevel( new Point( 150, 20 ) ) );
			Assert.Equal( new Point( 150, 20 ), camera.LevelToScreen( new Vector2( 35, 20 ) ) );
			Assert.Equal( new Vector2( 2, -3 ), camera.ScreenDeltaToLevelDelta( new Point( 4, 6 ) ) );
			Assert.Equal( new Point( 4, 6 ), camera.LevelDeltaToScreenDelta( new Vector2( 2, -3 ) ) );
			Assert.Equal( 100f, camera.Width );
			Assert.Equal( 50f, camera.Height );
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

			public float IntersectDistance( RectangleF rect )
			{
				RectangleF bounds = new RectangleF( Position, Size );
				if ( rect.Width > 0 || rect.Height > 0 )
					return rect.Contains( bounds ) ? 0 : float.MaxValue;
				float dx = Math.Max( Math.Max( bounds.Left - rect.X, rect.X - bounds.Right ), 0 );
				float dy = Math.Max( Math.Max( bounds.Top - rect.Y, rect.Y - bounds.Bottom ), 0 );
				return (float)Math.Sqrt( dx * dx + dy * dy );
			}

			public ToolCommand MoveSelection( float deltaX, float deltaY, ICollection<SimpleSelection.ISelectable> selection, ToolDocument doc )
			{
				return new EditObjectCommand( this, "Position", new PointF( Position.X + deltaX, Position.Y + deltaY ) );
			}

			public void MoveAndResize( float deltaWidth, float deltaHeight, float deltaX, float deltaY ) {}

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
			protected override void DeleteSelection()
			{
				MultiListRemoveCommand cmd = new MultiListRemoveCommand();
				foreach ( SimpleSelection.ISelectable item in SimpleSelection.Selection )
					cmd.AddGenericNode( (Item)item, Items );
				Document.Do( cmd );
			}
			protected override void DuplicateSelection( Vector2 deltaOffset ) { Duplicated = deltaOffset; }

			// Level (0, 0) is the centre (100, 50) of the 200 x 100 view at zoom 1.
			public MouseEventToolArgs Down( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseDown( new Vector2( x, y ), e ); return e; }
			public MouseEventToolArgs Move( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseMove( new Vector2( x, y ), e ); return e; }
			public MouseEventToolArgs Up( float x, float y ) { MouseEventToolArgs e = At( x, y ); OnMouseUp( new Vector2( x, y ), e ); return e; }
			MouseEventToolArgs At( float x, float y ) { return Mouse( 100 + (int)x, 50 - (int)y ); }
		}

		static string Names( IEnumerable<SimpleSelection.ISelectable> items )
		{
			List<string> names = new List<string>();
			foreach ( Item item in items )
				names.Add( item.Name );
			return string.Join( ",", names );
		}

		[Fact]
		public void J12_SelectTool_ClickDragNudgeAndDelete()
		{
			TestDoc doc = new TestDoc();
			Item a = new Item { Name = "a" }, b = new Item { Name = "b", Position = new PointF( 30, 0 ) };
			SelectTool tool = new SelectTool( doc, Camera(), a, b );
			tool.Activate();

			tool.Move( 12, 5 );
			Assert.Equal( "a", Names( tool.SimpleSelection.Preselection ) );
			Assert.True( tool.Down( 12, 5 ).IsHandled );
			Assert.True( tool.Up( 12, 5 ).IsHandled );
			Assert.Equal( "a", Names( tool.SimpleSelection.Selection ) );

			tool.Down( 5, 5 );
			tool.Move( 15, 5 );
			tool.Move( 25, 5 );
			RecordingContext cxt = new RecordingContext();
			tool.Render( cxt );
			Assert.Equal( new[] { "rect 20,0 30,10 Dragging", "rect 0,0 10,10 Selected", "rect 30,0 40,10 Normal" }, cxt.Calls );
			Assert.Equal( Vector2.Empty, cxt.Offset );
			tool.Up( 25, 5 );
			Assert.Equal( new PointF( 20, 0 ), a.Position );
			doc.Undo();
			Assert.Equal( new PointF( 0, 0 ), a.Position );

			tool.OnKeyDown( new KeyEventArgs( Keys.Right ) );
			tool.OnKeyDown( new KeyEventArgs( Keys.Down | Keys.Shift ) );
			Assert.Equal( new PointF( 1, -10 ), a.Position );

			KeyEventArgs delete = new KeyEventArgs( Keys.Delete );
			tool.OnKeyDown( delete );
			Assert.True( delete.Handled );
			Assert.Equal( new[] { b }, tool.Items );
		}

		[Fact]
		public void SelectTool_PicksNearestThenPriorityThenSelected()
		{
			Item low = new Item { Name = "low" }, high = new Item { Name = "high", SelectPriority = 1 }, near = new Item { Name = "near", Position = new PointF( 10, 0 ) };
			SelectTool tool = new SelectTool( new TestDoc(), Camera(), low, high, near );
			tool.Down( 11, 5 );
			tool.Up( 11, 5 );
			Assert.Equal( "near", Names( tool.SimpleSelection.Selection ) );
			tool.Down( 5, 5 );
			tool.Up( 5, 5 );
			Assert.Equal( "high", Names( tool.SimpleSelection.Selection ) );

			high.SelectPriority = 0;
			tool.SimpleSelection.Clear();
			tool.SimpleSelection.Select( high );
			tool.Down( 5, 5 );
			tool.Up( 5, 5 );
			Assert.Equal( "high", Names( tool.SimpleSelection.Selection ) );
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
			Assert.True( tool.Down( -5, -5 ).IsHandled );
			tool.Move( 45, 15 );
			Assert.Equal( "a,b", Names( tool.SimpleSelection.Preselection ) );
			RecordingContext cxt = new RecordingContext { Offset = new Vector2( 7, 7 ) };
			tool.Render( cxt );
			Assert.Equal( "rect -5,-5 45,15 Normal", cxt.Calls[0] );
			Assert.Equal( new[] { "rect 7,7 17,17 Preselected", "rect 37,7 47,17 Preselected", "rect 67,7 77,17 Selected" }, cxt.Calls.GetRange( 1, 3 ) );
			Assert.True( tool.Up( 45, 15 ).IsHandled );
			Assert.Equal( "a,b", Names( tool.SimpleSelection.Selection ) );
			Assert.Empty( tool.SimpleSelection.Preselection );

			tool.BandBoxing = false;
			tool.Down( -5, -5 );
			tool.Move( 45, 15 );
			Assert.Empty( tool.SimpleSelection.Preselection );
		}

		[Fact]
		public void SelectTool_ShortDragsAndFixedItemsMoveNothing()
		{
			TestDoc doc = new TestDoc();
			Item a = new Item { Name = "a" }, fixedItem = new Item { Name = "fixed", Position = new PointF( 30, 0 ), CanMove = false };
			SelectTool tool = new SelectTool( doc, Camera(), a, fixedItem );
			tool.Down( 5, 5 );
			tool.Move( 12, 12 );
			tool.Up( 5, 6 );
			Assert.Equal( new PointF( 0, 0 ), a.Position );
			tool.Down( 35, 5 );
			tool.Move( 55, 5 );
			tool.Up( 55, 5 );
			Assert.Equal( new PointF( 30, 0 ), fixedItem.Position );
			Assert.False( doc.CommandStack.CanUndo );

			tool.Activate();
			tool.SimpleSelection.Select( a );
			a.IsSelectable = false;
			doc.DoNothing( null );
			Assert.Equal( "fixed", Names( tool.SimpleSelection.Selection ) );
		}
	}
}
