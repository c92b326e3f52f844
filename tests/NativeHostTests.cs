/*
 * Checks that the managed wrappers for the native engine host, the preview sandbox and the
 * animation queries pass each call through to native code with the expected arguments. Each test
 * points STUB_LOG at a fresh file in its own folder, makes a run of calls, then reads the file
 * back with Lines; the native side appends one line per call it receives. The tests compare those
 * lines in order, so a call that logs nothing, or logs twice, shifts every line after it. Lines
 * holding a pointer value are checked by prefix only, since the address differs between runs.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;

namespace ToolFramework.Tests
{
	public class NativeHostTests : TempFolderTest
	{
		[Fact]
		public void EngineHost_DrawHelpersSendScriptCallsWithUnitColours()
		{
			// The path goes into the STUB_LOG environment variable, which TempFolderTest.Dispose
			// clears after the test.
			string log = StubLog();
			// The culture is switched to German, whose decimal separator is a comma. The expected
			// lines still read 4.5 and 0.2, so the script text must be built without regard to the
			// thread culture. The finally block puts the culture back so later tests on this
			// thread are not affected.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo( "de-DE" );
			try
			{
				// Colour channels are sent in the order red, green, blue, alpha and scaled from
				// 0..255 to 0..1, so opaque red becomes 1, 0, 0, 1.
				MOAIHost.DrawRectangle( 1, 2, 3, 4, Color.FromArgb( 255, 255, 0, 0 ) );
				// Green 51 becomes 51 / 255 = 0.2, and alpha 0 stays 0, giving 0, 0.2, 0, 0 after
				// the four coordinates.
				MOAIHost.FillRectangle( 1, 2, 3, 4.5f, Color.FromArgb( 0, 0, 51, 0 ) );
				MOAIHost.DrawLine( 0, 0, 5, 5, Color.FromArgb( 255, 0, 0, 255 ) );
				MOAIHost.DrawCircle( 1, 1, 2, Color.FromArgb( 255, 255, 255, 255 ) );
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			// Left, middle and right are logged as buttons 1, 2 and 3. The expected log has no
			// line for XButton1 or for Left and Right pressed together, so those calls must reach
			// native code as nothing.
			MOAIHost.OnMouseDown( 3, 4, MouseButtons.Left );
			MOAIHost.OnMouseDown( 3, 4, MouseButtons.Middle );
			MOAIHost.OnMouseUp( 3, 4, MouseButtons.Right );
			MOAIHost.OnMouseUp( 3, 4, MouseButtons.XButton1 );
			MOAIHost.OnMouseDown( 3, 4, MouseButtons.Left | MouseButtons.Right );
			// A null window handle shows in the log as (nil).
			MOAIHost.Initialize( IntPtr.Zero, "-dev" );
			MOAIHost.Resize( 640, 480 );
			MOAIHost.Update( 16 );
			MOAIHost.Render();
			MOAIHost.OnMouseMove( 7, 8 );
			MOAIHost.OnMouseWheel( -120 );
			MOAIHost.Cleanup();
			// The handler is kept in a local, and GC.KeepAlive at the end holds it, so the
			// delegate is not collected while native code may still hold the pointer made from it.
			MOAIHost.TracekbackHandler handler = msg => {};
			MOAIHost.SetTracebackHandler( handler );
			// All but the last line are compared exactly. The last line is SetTracebackHandler,
			// whose argument is a function pointer.
			string[] lines = Lines( log );
			Assert.Equal( new[]
			{
				"ExecuteString(drawRectangle( 1, 2, 3, 4, 1, 0, 0, 1 ))",
				"ExecuteString(fillRectangle( 1, 2, 3, 4.5, 0, 0.2, 0, 0 ))",
				"ExecuteString(drawLine( 0, 0, 5, 5, 0, 0, 1, 1 ))",
				"ExecuteString(drawCircle( 1, 1, 2, 1, 1, 1, 1 ))",
				"OnMouseDown(3, 4, 1)",
				"OnMouseDown(3, 4, 2)",
				"OnMouseUp(3, 4, 3)",
				"Initialize((nil), -dev)",
				"Resize(640, 480)",
				"Update(16)",
				"Render()",
				"OnMouseMove(7, 8)",
				"OnMouseWheel(-120)",
				"Cleanup()",
			}, lines.Take( lines.Length - 1 ) );
			Assert.StartsWith( "SetTracebackHandler(0x", lines[lines.Length - 1] );
			GC.KeepAlive( handler );
		}

		[Fact]
		public void PreviewRenderer_SplitsDrawsIntoNativeCalls()
		{
			string log = StubLog();
			// A 200 x 100 control at zoom 2 shows a 100 x 50 area of the level. Centred at (100,
			// 50), the Render line carries 50, 25, 100, 50: the centre less half that area, then
			// the area itself.
			ControlLevelCamera camera = new ControlLevelCamera( new Control { Size = new Size( 200, 100 ) } ) { Zoom = 2 };
			camera.CentreAt( new Vector2( 100, 50 ) );
			Sandbox.RenderSandbox( 7, IntPtr.Zero, camera );
			// The expected value -65536 is 0xFFFF0000. That is this blue packed with alpha in the
			// top byte and red in the bottom byte, the same layout ToolUtil.ToRGBA gives in
			// UtilityTests.
			Color blue = Color.FromArgb( 255, 0, 0, 255 );
			Sandbox.DrawRectangle( 7, new RectangleF( 1, 2, 3, 4 ), blue );
			// Six vertices become two FillTriangle calls, taking three vertices each in order.
			Sandbox.FillTriangles( 7, new[] { new Vector2( 0, 0 ), new Vector2( 1, 0 ), new Vector2( 0, 1 ), new Vector2( 2, 2 ), new Vector2( 3, 2 ), new Vector2( 2, 3 ) }, blue );
			// Four points become two separate DrawLine calls, (0,1)-(1,1) and (2,2)-(3,3), not a
			// connected strip of three lines.
			Sandbox.DrawLines( 7, new[] { new Vector2( 0, 0 ), new Vector2( 1, 1 ), new Vector2( 2, 2 ), new Vector2( 3, 3 ) }, blue );
			// The Vector4 overload uses only X and Y of each element.
			Sandbox.DrawLines( 7, new[] { new Vector4 { X = 4, Y = 5 }, new Vector4 { X = 6, Y = 7 } }, blue );
			Sandbox.InitializeSandbox( IntPtr.Zero );
			Sandbox.SetBloomMode( 2 );
			Sandbox.ToggleDebugRender();
			Sandbox.UpdatePalette( 7, new byte[] { 1, 2, 3 }, 3 );
			// These overloads take the colour as an int, which the log shows passed through
			// unchanged as 255.
			Sandbox.SetBackgroundColour( 7, 255 );
			Sandbox.FillRectangle( 7, 1, 2, 3, 4, 255 );
			Sandbox.DrawLine( 7, 1, 2, 3, 4, 255 );
			Sandbox.DrawCircle( 7, 1, 2, 3, 255 );
			Sandbox.RemoveController( 7 );
			Sandbox.ShutdownSandbox();

			AnimQuery.CreateAnimController( 9 );
			AnimQuery.LoadAnimation( 9, "hero.anim" );
			AnimQuery.GetNumAnims( 9 );
			bool sprite = false;
			// The ref bool, false on entry, is logged as 0.
			AnimQuery.GetAnimName( 9, 0, ref sprite );
			AnimQuery.GetAnimFrameRate( "hero.anim", 1234 );
			AnimQuery.GetAnimFrameCount( "hero.anim", "walk" );
			float x = 1, y = 2, width = 3, height = 4;
			// The four ref values are logged as they were passed in: 1, 2, 3, 4.
			AnimQuery.GetAnimBounds( "hero.anim", "walk", ref x, ref y, ref width, ref height );
			AnimQuery.UnloadAnimation( 9, "hero.anim" );

			string[] lines = Lines( log );
			Assert.Equal( new[]
			{
				"Render(7, (nil), 50, 25, 100, 50)",
				"DrawRectangle(7, 1, 2, 3, 4, -65536)",
				"FillTriangle(7, 0, 0, 1, 0, 0, 1, -65536)",
				"FillTriangle(7, 2, 2, 3, 2, 2, 3, -65536)",
				"DrawLine(7, 0, 0, 1, 1, -65536)",
				"DrawLine(7, 2, 2, 3, 3, -65536)",
				"DrawLine(7, 4, 5, 6, 7, -65536)",
				"InitializeSandbox((nil))",
				"SetBloomMode(2)",
				"ToggleDebugRender()",
			}, lines.Take( 10 ) );
			Assert.StartsWith( "UpdatePalette(7, 0x", lines[10] );
			Assert.Equal( new[]
			{
				"SetBackgroundColour(7, 255)",
				"FillRectangle(7, 1, 2, 3, 4, 255)",
				"DrawLine(7, 1, 2, 3, 4, 255)",
				"DrawCircle(7, 1, 2, 3, 255)",
				"RemoveController(7)",
				"ShutdownSandbox()",
				"CreateAnimController(9)",
				"LoadAnimation(9, hero.anim)",
				"GetNumAnims(9)",
				"GetAnimName(9, 0, 0)",
				"GetAnimFrameRate(hero.anim, 1234)",
				"GetAnimFrameCount(hero.anim, walk)",
				"GetAnimBounds(hero.anim, walk, 1, 2, 3, 4)",
				"UnloadAnimation(9, hero.anim)",
			}, lines.Skip( 11 ) );
		}
	}
}
