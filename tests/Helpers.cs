using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Sys.Utils;
using Xunit;

namespace ToolFramework.Tests
{
	/// <summary>
	/// A small document type as an editor program defines one: a name, a list of items, an export
	/// platform mask, and a version that refuses any other value.
	/// </summary>
	public class TestDoc : ToolDocument
	{
		public string Name { get; set; } = "";
		public List<string> Items { get; set; } = new List<string>();
		public int Platforms { get; set; } = 3;

		[XmlIgnore] public int Loads;

		protected virtual int CurrentVersion { get { return 1; } }

		public override int Version
		{
			get { return CurrentVersion; }
			set
			{
				if ( value != CurrentVersion )
					throw new InvalidToolDocumentVersionException( GetType(), CurrentVersion, value );
			}
		}

		public override int ExportPlatforms { get { return Platforms; } }
		public override string ExportDirectory( Platform platform ) { return Path.Combine( Path.GetDirectoryName( Filepath ), platform.ToString() ); }
		protected override void OnSaveDocument() {}
		protected override void OnLoadDocument() { Loads++; }
		public override string SaveDirectory { get { return ""; } }
		public override string SaveExtension { get { return ".tdoc"; } }
		public override string DocumentName { get { return "Test"; } }
		public override int MaxOpen { get { return 1; } }
	}

	/// <summary>
	/// At version 2; embedded patches Patches/PatchedDoc-0-1.xslt and -1-2.xslt bring older files up.
	/// </summary>
	public class PatchedDoc : TestDoc
	{
		protected override int CurrentVersion { get { return 2; } }
	}

	/// <summary>
	/// A test class that works in a temporary folder of its own.
	/// </summary>
	public abstract class TempFolderTest : IDisposable
	{
		protected readonly string Dir = Path.Combine( Path.GetTempPath(), "tf-tests-" + Guid.NewGuid().ToString( "N" ) );

		protected TempFolderTest()
		{
			Directory.CreateDirectory( Dir );
			// The untyped save and load cache one serializer for the registered types, so every
			// type is registered once, before the first of them, as a program does at start.
			if ( ToolDocumentTypes.DocTypes.Length == 0 )
			{
				ToolDocumentTypes.RegisterDocumentType( typeof( TestDoc ), "test" );
				ToolDocumentTypes.RegisterDocumentType( typeof( PatchedDoc ), "patched" );
			}
		}

		protected string PathOf( string name ) { return Path.Combine( Dir, name ); }

		/// <summary>
		/// Points the native stand-ins' log at a new file of this folder and returns its path.
		/// </summary>
		protected string StubLog()
		{
			string log = PathOf( "stub" + Guid.NewGuid().ToString( "N" ) + ".log" );
			Environment.SetEnvironmentVariable( "STUB_LOG", log );
			return log;
		}

		protected static string[] Lines( string file ) { return File.Exists( file ) ? File.ReadAllLines( file ) : new string[0]; }

		public void Dispose()
		{
			Environment.SetEnvironmentVariable( "STUB_LOG", null );
			foreach ( string file in Directory.GetFiles( Dir, "*", SearchOption.AllDirectories ) )
				File.SetAttributes( file, FileAttributes.Normal );
			Directory.Delete( Dir, true );
		}
	}

	/// <summary>
	/// Holds modifier keys down on the X display with xdotool, in a window of its own that has the
	/// focus, until disposed; Control.ModifierKeys reads them from there.
	/// </summary>
	public sealed class HeldKeys : IDisposable
	{
		readonly Form m_form = new Form();
		readonly string m_keys;

		public HeldKeys( string keys, Keys modifiers )
		{
			m_keys = keys;
			m_form.Show();
			ToolUtil.ExecuteAndWait( "xdotool", "windowfocus " + m_form.Handle.ToInt64() );
			ToolUtil.ExecuteAndWait( "xdotool", "keydown " + keys );
			Ui.PumpUntil( () => Control.ModifierKeys == modifiers );
		}

		public void Dispose()
		{
			ToolUtil.ExecuteAndWait( "xdotool", "keyup " + m_keys );
			Ui.PumpUntil( () => Control.ModifierKeys == Keys.None );
			m_form.Dispose();
		}
	}

	/// <summary>
	/// Drives forms from a test: pumps their messages, and acts on modal dialogs.
	/// </summary>
	public static class Ui
	{
		public static void PumpUntil( Func<bool> done )
		{
			Stopwatch watch = Stopwatch.StartNew();
			while ( !done() && watch.ElapsedMilliseconds < 20000 )
			{
				Application.DoEvents();
				Thread.Sleep( 10 );
			}
			Assert.True( done() );
		}

		/// <summary>
		/// Runs act on the first open form that match accepts, once the modal loop that shows it
		/// is pumping messages.
		/// </summary>
		public static void OnDialog( Func<Form, bool> match, Action<Form> act )
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += ( sender, e ) =>
			{
				foreach ( Form form in Application.OpenForms )
				{
					if ( form.Visible && match( form ) )
					{
						timer.Dispose();
						act( form );
						return;
					}
				}
			};
			timer.Start();
		}
	}
}
