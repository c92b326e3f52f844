using System.IO;
using Xunit;

namespace ToolFramework.Tests
{
	public class UtilityTests : TempFolderTest
	{
		static void Run( string command, string args )
		{
			Assert.Equal( 0, ToolUtil.ExecuteAndWait( command, args ) );
		}

		[Fact]
		public void J25_CheckInList_FindsTheWorkingCopyRootThroughSvn()
		{
			Run( "svnadmin", "create \"" + PathOf( "repo" ) + "\"" );
			Run( "svn", "checkout -q \"file://" + PathOf( "repo" ) + "\" \"" + PathOf( "wc" ) + "\"" );
			string file = Path.Combine( PathOf( "wc" ), "sub", "a.txt" );
			Directory.CreateDirectory( Path.GetDirectoryName( file ) );
			File.WriteAllText( file, "a" );
			Run( "svn", "add -q \"" + Path.GetDirectoryName( file ) + "\"" );

			DocumentChangelist changelist = new DocumentChangelist();
			changelist.AddPath( file );
			changelist.AddPath( file, true );
			changelist.AddPath( PathOf( "missing.txt" ) );

			Assert.Single( changelist.CheckIns );
			Assert.True( changelist.ContainsSubPath( PathOf( "WC" ) ) );
			Assert.False( changelist.ContainsSubPath( PathOf( "repo" ) ) );
			Assert.Equal( PathOf( "wc" ), changelist.GetWorkingCopyRoot( new SharpSvn.SvnClient() ) );
		}
	}
}
