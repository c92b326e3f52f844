using System.Drawing;
using Xunit;

namespace ToolFramework.Tests
{
	public class NativeHostTests : TempFolderTest
	{
		[Fact]
		public void J26_EngineHost_DrawHelpersSendScriptCallsWithUnitColours()
		{
			string log = StubLog();
			MOAIHost.DrawRectangle( 1, 2, 3, 4, Color.FromArgb( 255, 255, 0, 0 ) );
			Assert.Equal( new[] { "ExecuteString(drawRectangle( 1, 2, 3, 4, 1, 0, 0, 1 ))" }, Lines( log ) );
		}
	}
}
