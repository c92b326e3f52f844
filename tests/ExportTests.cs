using System.Collections.Generic;
using System.IO;
using Sys.Utils;
using Xunit;

namespace ToolFramework.Tests
{
	public class ExportTests : TempFolderTest
	{
		/// <summary>
		/// Records each document and platform that MultiExporter hands on.
		/// </summary>
		class RecordingExporter : MultiExporter
		{
			public List<string> Calls = new List<string>();
			public RecordingExporter( string directory ) : base( directory, ".tdoc" ) {}
			protected override IExporter CreateExporter( ToolDocument doc, Platform platform )
			{
				Calls.Add( doc.Filename + ":" + platform );
				return null;
			}
		}

		[Fact]
		public void PlatformMask_SelectsThePlatformsMultiExporterExportsFor()
		{
			Directory.CreateDirectory( PathOf( "PC" ) );
			Directory.CreateDirectory( PathOf( "Mobile" ) );
			ToolDocument.SaveDocument( new TestDoc { Platforms = 1 }, PathOf( "pc.tdoc" ) );
			ToolDocument.SaveDocument( new TestDoc { Platforms = 3 }, PathOf( "both.tdoc" ) );

			RecordingExporter exporter = new RecordingExporter( Dir );
			new ExportExecutor( new IExporter[] { exporter } ).ExecuteExports();

			exporter.Calls.Sort();
			Assert.Equal( new[] { "both.tdoc:Mobile", "both.tdoc:PC", "pc.tdoc:PC" }, exporter.Calls );
		}
	}
}
