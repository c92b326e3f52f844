/*
 * Tests exporters in three ways: a headless ExportExecutor run that prints progress lines and
 * stops at an exception, the folder exporters MultiResaveExporter and MultiExporter, and the
 * ExportMultipleDocumentsForm dialog, driven by pumping messages. ScriptedExporter fakes a fixed
 * number of steps and can fail or sleep. Run drives any exporter directly: StartExport, then
 * StepExport while Result is Exporting, then EndExport.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Sys.Utils;
using Xunit;

namespace ToolFramework.Tests
{
	public class ExportTests : TempFolderTest
	{
		/// <summary>
		/// Takes a number of steps, a line of output each; it can throw at one step, and sleep
		/// between steps.
		/// </summary>
		class ScriptedExporter : IExporter
		{
			readonly List<string> m_log;
			readonly string m_name;
			readonly int m_steps;
			int m_done;
			public int FailAt = -1;
			public int SleepMs;
			public ScriptedExporter( List<string> log, string name, int steps ) { m_log = log; m_name = name; m_steps = steps; }
			/// <summary>
			/// Log writes are locked to match the locked read in the cancel test.
			/// </summary>
			public override void StartExport() { lock ( m_log ) m_log.Add( "start " + m_name ); }
			public override List<ExportOutput> StepExport()
			{
				Thread.Sleep( SleepMs );
				// The count goes up before the check, so FailAt 2 throws on the second call, after
				// one line was returned.
				if ( ++m_done == FailAt )
					throw new InvalidOperationException( "broken " + m_name );
				// Integer percent: with 2 steps this gives 50 and then 100.
				m_progress = 100 * m_done / m_steps;
				m_status = m_name + " step";
				// Only the last step sets Success, which ends the Run loop and the executor's
				// stepping.
				if ( m_done == m_steps )
					m_result = eResult.Success;
				return new List<ExportOutput> { new ExportOutput( m_name + " line " + m_done, Color.Blue ) };
			}
			public override void EndExport() { lock ( m_log ) m_log.Add( "end " + m_name ); }
			public override string Filename { get { return m_name + ".file"; } }
		}

		static List<string> Run( IExporter exporter )
		{
			List<string> lines = new List<string>();
			exporter.StartExport();
			while ( exporter.Result == IExporter.eResult.Exporting )
				foreach ( IExporter.ExportOutput output in exporter.StepExport() )
					lines.Add( output.line );
			exporter.EndExport();
			return lines;
		}

		[Fact]
		public void HeadlessExport_StepsEachExporterAndLogsEveryLine()
		{
			List<string> log = new List<string>();
			StringWriter console = new StringWriter();
			TextWriter stdout = Console.Out;
			// Console output is captured to check the printed lines and is restored in finally
			// even if the run throws.
			Console.SetOut( console );
			try
			{
				new ExportExecutor( new IExporter[] { new ScriptedExporter( log, "a", 2 ), new ScriptedExporter( log, "b", 1 ) } ).ExecuteExports();
			}
			finally
			{
				Console.SetOut( stdout );
			}
			Assert.Equal( new[] { "start a", "end a", "start b", "end b" }, log );
			// Each printed line has the form "progress : status - line".
			Assert.Equal( new[] { "50 : a step - a line 1", "100 : a step - a line 2", "100 : b step - b line 1" }, console.ToString().Trim().Split( new[] { Environment.NewLine }, StringSplitOptions.None ) );

			log.Clear();
			IExporter[] failing = { new ScriptedExporter( log, "c", 3 ) { FailAt = 2 }, new ScriptedExporter( log, "d", 1 ) };
			InvalidOperationException e = Assert.Throws<InvalidOperationException>( () => new ExportExecutor( failing ).ExecuteExports() );
			Assert.Equal( "broken c", e.Message );
			// The exception reaches the caller with its message, c's EndExport still runs, and d
			// never starts.
			Assert.Equal( new[] { "start c", "end c" }, log );
		}

		[Fact]
		public void FolderExport_ResavesEveryDocumentWithTheExactExtension()
		{
			Directory.CreateDirectory( PathOf( "sub" ) );
			// The comment appended to each file tells resaved files apart from untouched ones.
			foreach ( string name in new[] { "a.tdoc", "sub/b.tdoc", "c.tdocx" } )
			{
				ToolDocument.SaveDocument( new TestDoc { Name = name }, PathOf( name ) );
				File.AppendAllText( PathOf( name ), "<!--before-->" );
			}
			MultiResaveExporter exporter = new MultiResaveExporter( Dir, ".tdoc" );
			List<string> lines = Run( exporter );
			Assert.Equal( "Exported 2 of 2 files.", lines[lines.Count - 1] );
			Assert.Contains( "Resaved document b.tdoc", lines );
			// In integer math 100 * 2 / 3 is 66.
			Assert.Equal( 100 * 2 / 3, exporter.Progress );
			Assert.DoesNotContain( "before", File.ReadAllText( PathOf( "a.tdoc" ) ) );
			Assert.DoesNotContain( "before", File.ReadAllText( PathOf( "sub/b.tdoc" ) ) );
			// c.tdocx ends in ".tdocx", not exactly ".tdoc", so it is not resaved and keeps the
			// comment.
			Assert.Contains( "before", File.ReadAllText( PathOf( "c.tdocx" ) ) );
		}

		[Fact]
		public void MultiExporter_ExportsEachPlatformOfTheMaskCountsFailuresAndSkipsMissingExportDirectories()
		{
			// Only the PC export directory exists, so Mobile exports are skipped.
			Directory.CreateDirectory( PathOf( "PC" ) );
			ToolDocument.SaveDocument( new TestDoc { Platforms = 1 }, PathOf( "pc.tdoc" ) );
			// Mask 1 holds PC only, and mask 3 holds PC and Mobile.
			ToolDocument.SaveDocument( new TestDoc { Platforms = 3 }, PathOf( "both.tdoc" ) );
			File.WriteAllText( PathOf( "broken.tdoc" ), "<ToolDocument" );
			List<string> log = new List<string>();
			DocumentExporter exporter = new DocumentExporter( Dir, log );
			List<string> lines = Run( exporter );
			// Sorted because the order in which the folder's files are visited is not fixed.
			log.Sort();
			Assert.Equal( new[] { "end both.tdoc:PC", "end pc.tdoc:PC", "start both.tdoc:PC", "start pc.tdoc:PC" }, log );
			foreach ( string name in new[] { "both.tdoc:PC", "pc.tdoc:PC" } )
				Assert.Equal( new[] { name + " line 1", name + " line 2" }, lines.FindAll( line => line.StartsWith( name ) ) );
			Assert.Contains( string.Format( "Export directory {0} does not exist for both.tdoc -- skipping", PathOf( "Mobile" ) ), lines );
			Assert.DoesNotContain( lines, line => line.Contains( "does not exist for pc.tdoc" ) );
			Assert.Contains( lines, line => line.StartsWith( "Failed export of '" + PathOf( "broken.tdoc" ) + "'" ) );
			// The unreadable broken.tdoc counts as a failed file, giving 2 of 3, yet the overall
			// result is still Success.
			Assert.Equal( "Exported 2 of 3 files.", lines[lines.Count - 1] );
			Assert.Equal( IExporter.eResult.Success, exporter.Result );
		}

		static T Find<T>( Form form, string name ) where T : Control
		{
			// Searches nested controls and takes the first match; a missing name throws on index
			// 0.
			return (T)form.Controls.Find( name, true )[0];
		}

		/// <summary>
		/// Shows the dialog with the exporters queued and pumps messages until it ends.
		/// </summary>
		static ExportMultipleDocumentsForm ShowUntilEnded( params IExporter[] exporters )
		{
			ExportMultipleDocumentsForm form = new ExportMultipleDocumentsForm();
			foreach ( IExporter exporter in exporters )
				form.AddExporter( exporter );
			form.Show();
			// Pumps messages until the Done button is enabled, which happens when the queue has
			// ended.
			Ui.PumpUntil( () => Find<Button>( form, "buttonDone" ).Enabled );
			return form;
		}

		[Fact]
		public void ExportDialog_RunsTheQueueAndEndsOnDone()
		{
			List<string> log = new List<string>();
			using ( ExportMultipleDocumentsForm form = ShowUntilEnded( new ScriptedExporter( log, "a", 2 ), new ScriptedExporter( log, "b", 2 ) ) )
			{
				Button done = Find<Button>( form, "buttonDone" );
				Assert.Equal( "Done", done.Text );
				Assert.Equal( Color.Green, done.ForeColor );
				Assert.Equal( "Done", Find<Label>( form, "labelStatus" ).Text );
				// The label keeps the last exporter's filename.
				Assert.Equal( "Exporting to b.file...", Find<Label>( form, "labelExporting" ).Text );
				Assert.Equal( 100, Find<ProgressBar>( form, "progressBar" ).Value );
				Assert.False( Find<Button>( form, "buttonAbort" ).Enabled );
				RichTextBox details = Find<RichTextBox>( form, "textBoxDetails" );
				// The trailing "" comes from the final newline after the last line.
				Assert.Equal( new[] { "a line 1", "a line 2", "b line 1", "b line 2", "" }, details.Lines );
				details.Select( 0, 1 );
				// The text takes the colour given with each output line, here blue.
				Assert.Equal( Color.Blue.ToArgb(), details.SelectionColor.ToArgb() );
			}
			Assert.Equal( new[] { "start a", "end a", "start b", "end b" }, log );
		}

		[Fact]
		public void ExportDialog_StopsAtTheFirstFailure()
		{
			List<string> log = new List<string>();
			using ( ExportMultipleDocumentsForm form = ShowUntilEnded( new ScriptedExporter( log, "a", 2 ) { FailAt = 2 }, new ScriptedExporter( log, "b", 1 ) ) )
			{
				Button done = Find<Button>( form, "buttonDone" );
				Assert.Equal( "Failed", done.Text );
				Assert.Equal( Color.Red, done.ForeColor );
				Assert.Equal( "Failed", Find<Label>( form, "labelStatus" ).Text );
				RichTextBox details = Find<RichTextBox>( form, "textBoxDetails" );
				// The exception text follows a's one line, and below it is shown in red.
				Assert.StartsWith( "Exception during export: System.InvalidOperationException: broken a", details.Lines[1] );
				details.Select( details.Text.IndexOf( "Exception" ), 1 );
				Assert.Equal( Color.Red.ToArgb(), details.SelectionColor.ToArgb() );
			}
			// b never starts after a fails.
			Assert.Equal( new[] { "start a", "end a" }, log );
		}

		[Fact]
		public void ExportDialog_CancelAbortsAndCloses()
		{
			List<string> log = new List<string>();
			// int.MaxValue steps keep the exporter running, and the sleep slows each step down so
			// the cancel lands mid-export.
			ScriptedExporter slow = new ScriptedExporter( log, "slow", int.MaxValue ) { SleepMs = 20 };
			ExportMultipleDocumentsForm form = new ExportMultipleDocumentsForm();
			form.AddExporter( slow );
			form.Show();
			// Waits until StartExport has run before cancelling.
			Ui.PumpUntil( () => { lock ( log ) return log.Count > 0; } );
			Find<Button>( form, "buttonAbort" ).PerformClick();
			Assert.True( form.IsDisposed );
			Assert.Equal( new[] { "start slow", "end slow" }, log );
			// Abort disposes the form, still calls EndExport, and sets the result to Fail.
			Assert.Equal( IExporter.eResult.Fail, slow.Result );
		}

		/// <summary>
		/// Exports each document and platform that MultiExporter hands on with a two-step
		/// ScriptedExporter named after them.
		/// </summary>
		class DocumentExporter : MultiExporter
		{
			readonly List<string> m_log;
			public DocumentExporter( string directory, List<string> log ) : base( directory, ".tdoc" ) { m_log = log; }
			protected override IExporter CreateExporter( ToolDocument doc, Platform platform )
			{
				// Naming each exporter "file:platform" lets the test tell documents and platforms
				// apart in the log and the output lines.
				return new ScriptedExporter( m_log, doc.Filename + ":" + platform, 2 );
			}
		}
	}
}
