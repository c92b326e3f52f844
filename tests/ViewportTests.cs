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
	}
}
