/*
 * Tests ToolUtil's path, file, process and colour helpers, the svn-backed change list, the
 * recent-files list and the log file, each working in TempFolderTest's per-test folder. Several
 * tests change process-wide state (saved user settings, the current directory, Console.Out) and
 * restore it in finally blocks. Tests that can open a dialog queue a closing action with
 * Ui.OnDialog first, so the call returns instead of blocking. The svn test needs the svn and
 * svnadmin command-line tools.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sys.Utils;
using Xunit;

namespace ToolFramework.Tests
{
	public class UtilityTests : TempFolderTest
	{
		static void Run( string command, string args )
		{
			// Fails the test if the command exits with anything but 0.
			Assert.Equal( 0, ToolUtil.ExecuteAndWait( command, args ) );
		}

		[Fact]
		public void CheckInList_FindsTheWorkingCopyRootThroughSvn()
		{
			// A local repository and checkout give the change list a real working copy to query.
			Run( "svnadmin", "create \"" + PathOf( "repo" ) + "\"" );
			Run( "svn", "checkout -q \"file://" + PathOf( "repo" ) + "\" \"" + PathOf( "wc" ) + "\"" );
			string file = Path.Combine( PathOf( "wc" ), "sub", "a.txt" );
			Directory.CreateDirectory( Path.GetDirectoryName( file ) );
			File.WriteAllText( file, "a" );
			// Adding the sub directory adds a.txt inside it as well.
			Run( "svn", "add -q \"" + Path.GetDirectoryName( file ) + "\"" );

			DocumentChangelist changelist = new DocumentChangelist();
			changelist.AddPath( file );
			// The second add of the same file, and a path to a file that does not exist, leave a
			// single check-in.
			changelist.AddPath( file, true );
			changelist.AddPath( PathOf( "missing.txt" ) );

			Assert.Single( changelist.CheckIns );
			// The check-in is found under WC although the checkout folder is wc, so
			// ContainsSubPath ignores case. The repository folder holds no check-in.
			Assert.True( changelist.ContainsSubPath( PathOf( "WC" ) ) );
			Assert.False( changelist.ContainsSubPath( PathOf( "repo" ) ) );
			// The root is worked out from a file two levels down, in sub, and comes back as the
			// checkout folder.
			Assert.Equal( PathOf( "wc" ), changelist.GetWorkingCopyRoot( new SharpSvn.SvnClient() ) );
		}

		/// <summary>
		/// Runs the body with the recent files and their limit set as given, then puts the
		/// user's own back.
		/// </summary>
		static void WithRecentFiles( List<string> files, int limit, Action body )
		{
			// The saved limit and list are read before anything changes. Save in the finally block
			// writes the user's values back even if the body fails.
			int max = ToolFrameworkSettings.MaxMostRecentFiles;
			List<string> before = RecentFiles.GetRecentFiles();
			try
			{
				RecentFiles.SetRecentFiles( files );
				ToolFrameworkSettings.MaxMostRecentFiles = limit;
				body();
			}
			finally
			{
				RecentFiles.SetRecentFiles( before );
				ToolFrameworkSettings.MaxMostRecentFiles = max;
				ToolFrameworkSettings.Save();
			}
		}

		[Fact]
		public void RecentFiles_NewestLastWithoutDuplicatesUpToTheLimit()
		{
			WithRecentFiles( new List<string>(), 3, () =>
			{
				// A.tdoc and a.tdoc count as the same file, so the later add moves it to the end.
				// With a limit of 3, the four adds leave b, a, c.
				foreach ( string name in new[] { "A.tdoc", "b.tdoc", "a.tdoc", "c.tdoc" } )
					RecentFiles.AddRecentFile( PathOf( name ) );
				Assert.Equal( new[] { PathOf( "b.tdoc" ), PathOf( "a.tdoc" ), PathOf( "c.tdoc" ) }, RecentFiles.GetRecentFiles() );
				// The .. is resolved and the name stored in lower case, as the expected d.tdoc
				// shows. At the limit, the oldest entry, b, is dropped.
				RecentFiles.AddRecentFile( Path.Combine( Dir, "sub", "..", "D.tdoc" ) );
				Assert.Equal( new[] { PathOf( "a.tdoc" ), PathOf( "c.tdoc" ), PathOf( "d.tdoc" ) }, RecentFiles.GetRecentFiles() );
			} );
		}

		[Fact]
		public void RecentFiles_ALimitOfZeroKeepsOnlyTheNewFile()
		{
			WithRecentFiles( new List<string> { PathOf( "a.tdoc" ), PathOf( "b.tdoc" ) }, 0, () =>
			{
				// Even a limit of 0 keeps the file just added.
				RecentFiles.AddRecentFile( PathOf( "c.tdoc" ) );
				Assert.Equal( new[] { PathOf( "c.tdoc" ) }, RecentFiles.GetRecentFiles() );
			} );
		}

		[Fact]
		public void Log_InitTakesTheFirstFreeFileAndPrintWritesBoth()
		{
			string cwd = Environment.CurrentDirectory;
			TextWriter stdout = Console.Out;
			StringWriter console = new StringWriter();
			try
			{
				Environment.CurrentDirectory = Dir;
				// tool.log is held open with FileShare.None while Init runs, so Init skips it and
				// opens tool1.log.
				using ( new FileStream( PathOf( "tool.log" ), FileMode.Create, FileAccess.ReadWrite, FileShare.None ) )
					LogFile.Init();
				Console.SetOut( console );
				LogFile.Print( "plain" );
				LogFile.Print( "{0} of {1}", 1, 2 );
			}
			finally
			{
				Console.SetOut( stdout );
				Environment.CurrentDirectory = cwd;
			}
			// Console output ends each line with Environment.NewLine, while the file gets a bare
			// \n.
			Assert.Equal( "plain" + Environment.NewLine + "1 of 2" + Environment.NewLine, console.ToString() );
			// The log is still open, so it is read with FileShare.ReadWrite.
			using ( StreamReader reader = new StreamReader( new FileStream( PathOf( "tool1.log" ), FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) )
				Assert.Equal( "plain\n1 of 2\n", reader.ReadToEnd() );
		}

		/// <summary>
		/// Exports below a plain file, so its export folder cannot be made.
		/// </summary>
		class BlockedDoc : TestDoc
		{
			public string Folder;
			public override string ExportDirectory( Platform platform ) { return Folder + "\\blocker\\" + platform; }
		}

		[Fact]
		public void ToolUtil_Helpers()
		{
			string file = Path.Combine( Dir, "fx", "a.xml" );
			Assert.True( ToolUtil.CanMakeRelativePath( Dir, file ) );
			Assert.Equal( Path.Combine( "fx", "a.xml" ), ToolUtil.MakeRelativePath( Dir + "/", file ) );
			// The predicate returns true for a name that is free. Layer and Layer 1 are taken, so
			// the first free numbered name is Layer 2.
			Assert.Equal( "Layer 2", ToolUtil.MakeUniqueName( "Layer", name => name != "Layer" && name != "Layer 1" ) );

			Directory.CreateDirectory( PathOf( "sub" ) );
			File.WriteAllText( PathOf( "new.txt" ), "" );
			File.WriteAllText( PathOf( "sub/newer.txt" ), "" );
			// sub/newer.txt is one day later than new.txt, yet the result is new.txt's time, so
			// files in subfolders are not counted.
			DateTime latest = DateTime.Today.AddDays( 1 );
			File.SetLastWriteTime( PathOf( "new.txt" ), latest );
			File.SetLastWriteTime( PathOf( "sub/newer.txt" ), latest.AddDays( 1 ) );
			Assert.Equal( latest, ToolUtil.GetLatestDateTime( Dir ) );

			// A file in a folder that does not exist gives null. A file in an existing folder
			// gives its own path.
			Assert.Null( ToolUtil.QueryExportFile( PathOf( "missing/out.bin" ) ) );
			Assert.Equal( PathOf( "out.bin" ), ToolUtil.QueryExportFile( PathOf( "out.bin" ) ) );
			TestDoc doc = new TestDoc();
			// Saving sets the document's Filepath, from which TestDoc.ExportDirectory builds
			// Dir/PC. The result and the created folder are pc, in lower case.
			ToolDocument.SaveDocument( doc, PathOf( "doc.tdoc" ) );
			Assert.Equal( PathOf( "pc" ), ToolUtil.QueryExportDirectory( doc, Platform.PC ) );
			Assert.True( Directory.Exists( PathOf( "pc" ) ) );

			CommandTests.Thing thing = new CommandTests.Thing { Value = 4, Name = "n" };
			CommandTests.Thing copy = ToolUtil.Duplicate( thing );
			Assert.NotSame( thing, copy );
			Assert.Equal( 4, copy.Value );
			Assert.Equal( "n", copy.Name );
			// A Dictionary yields null rather than a copy.
			Assert.Null( ToolUtil.Duplicate( new Dictionary<string, int>() ) );
			// The exit code, 3, is returned, with output written on both stdout and stderr.
			Assert.Equal( 3, ToolUtil.ExecuteAndWait( "sh", "-c \"echo out; echo err >&2; exit 3\"" ) );

			File.WriteAllText( PathOf( "sub/File.TXT" ), "" );
			// The .. is resolved, and the on-disk spelling of File.TXT comes back.
			Assert.Equal( PathOf( "sub/File.TXT" ), ToolUtil.GetProperFilePathCapitalization( PathOf( "sub/../sub/File.TXT" ) ) );

			Color color = Color.FromArgb( 0x44, 0x11, 0x22, 0x33 );
			// Packing from the top byte down is alpha 0x44, blue 0x33, green 0x22, red 0x11.
			Assert.Equal( 0x44332211, ToolUtil.ToRGBA( color ) );
			MemoryStream bytes = new MemoryStream();
			ToolUtil.ExportColor( new BinaryWriter( bytes ), color );
			// ExportColor writes the bytes red, green, blue, alpha.
			Assert.Equal( new byte[] { 0x11, 0x22, 0x33, 0x44 }, bytes.ToArray() );
			// Channels multiply and divide by 255: 200 * 128 / 255 ≈ 100, 100 * 255 / 255 = 100,
			// 50 * 0 = 0, and alpha 255 * 128 / 255 = 128.
			Assert.Equal( Color.FromArgb( 128, 100, 100, 0 ), ToolUtil.Modulate( Color.FromArgb( 255, 200, 100, 50 ), Color.FromArgb( 128, 128, 255, 0 ) ) );
		}

		[Fact]
		public void ToolUtil_PathsOutsideTheFolderStayAbsolute()
		{
			Assert.False( ToolUtil.CanMakeRelativePath( Dir, "/elsewhere/a.xml" ) );
			Assert.Equal( "/elsewhere/a.xml", ToolUtil.MakeRelativePath( Dir, "/elsewhere/a.xml" ) );
			// Dir + "data" shares the folder's text as a prefix but has no separator after it, so
			// the file is outside the folder and the path stays absolute.
			Assert.False( ToolUtil.CanMakeRelativePath( Dir, Dir + "data/a.xml" ) );
			Assert.Equal( Dir + "data/a.xml", ToolUtil.MakeRelativePath( Dir, Dir + "data/a.xml" ) );
		}

		[Fact]
		public void QueryDialogs_OpenWhenThePathIsIncompleteOrCannotBeMade()
		{
			// The action closes whatever form is shown first. A path naming only a folder opens
			// the file query dialog, and closing it gives null.
			Ui.OnDialog( form => true, form => form.Close() );
			Assert.Null( ToolUtil.QueryExportFile( Dir + "/" ) );

			// A plain file named blocker sits where BlockedDoc's export folder would go. Both
			// export-directory queries below open a dialog and return null once it is closed.
			File.WriteAllText( PathOf( "blocker" ), "" );
			BlockedDoc doc = new BlockedDoc { Folder = Dir };
			Ui.OnDialog( form => true, form => form.Close() );
			Assert.Null( ToolUtil.QueryExportDirectory( doc, Platform.Mobile ) );

			doc.Folder = PathOf( "blocker" );
			Ui.OnDialog( form => true, form => form.Close() );
			Assert.Null( ToolUtil.QueryExportDirectory( doc, Platform.Mobile ) );
		}
	}
}
