/*
 * Builds an item-list document in the folder named on the command line and edits it through its
 * command stack, printing the list and the undo and redo texts after each edit, undo and redo. It
 * then saves the document, reloads it, adds the file to the recent files and resaves every
 * ".items" file of the folder in a headless export run. LogFile is opened first and shut down
 * last. The document type is registered under the tag "items" before anything is saved or loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sys.Utils;
using ToolFramework.ToolCommands;

namespace ToolFramework.Example
{
	/// <summary>
	/// One named entry of an item list.
	/// </summary>
	public class Item
	{
		string m_name;

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Returning Name lets string.Join in Show and Main print item names directly.
		/// </summary>
		public override string ToString() { return Name; }
	}

	/// <summary>
	/// The example's document type: a list of named items at version 1.
	/// </summary>
	public class ItemListDocument : ToolDocument
	{
		const int CurrentVersion = 1;

		List<Item> m_items = new List<Item>();

		public List<Item> Items
		{
			get { return m_items; }
			set { m_items = value; }
		}

		public override int Version
		{
			get { return CurrentVersion; }
			set
			{
				// Any version but 1 throws, carrying the type, the expected version and the one
				// given.
				if ( value != CurrentVersion )
					throw new InvalidToolDocumentVersionException( GetType(), CurrentVersion, value );
			}
		}

		/// <summary>
		/// For a document saved as /data/fruit.items and Platform.PC this gives /data/export/PC.
		/// </summary>
		public override string ExportDirectory( Platform platform ) { return Path.Combine( SaveDirectory, "export", platform.ToString() ); }
		protected override void OnSaveDocument() {}
		protected override void OnLoadDocument() {}
		public override string SaveDirectory { get { return Path.GetDirectoryName( Filepath ); } }
		public override string SaveExtension { get { return ".items"; } }
		public override string DocumentName { get { return "Item list"; } }
		public override int MaxOpen { get { return 1; } }
	}

	static class Program
	{
		static void Show( ItemListDocument doc, string step )
		{
			// Each line holds the step, the items joined by ", ", and the stack's current undo and
			// redo texts.
			Console.WriteLine( "{0}: [{1}]  ({2} / {3})", step, string.Join( ", ", doc.Items ), doc.CommandStack.UndoDescription, doc.CommandStack.RedoDescription );
		}

		static int Main( string[] args )
		{
			// A missing or blank argument prints the usage and exits with 1.
			if ( args.Length == 0 || args[0].Trim().Length == 0 )
			{
				Console.Error.WriteLine( "usage: mono Example.exe FOLDER" );
				return 1;
			}
			string folder = Path.GetFullPath( args[0] );
			// Creating the folder first lets the save below write into a new folder; an existing
			// folder is left as it is.
			Directory.CreateDirectory( folder );

			LogFile.Init();
			ToolDocumentTypes.RegisterDocumentType( typeof( ItemListDocument ), "items" );

			// Edits go through the document's command stack, so each one can be undone.
			ItemListDocument doc = new ItemListDocument();
			Item apple = new Item { Name = "apple" };
			// With no index the insert appends, so apple ends up last.
			doc.Do( new ListInsertCommand<Item>( apple, doc.Items ) );
			Show( doc, "insert apple" );
			doc.Do( new ListInsertCommand<Item>( new Item { Name = "pear" }, doc.Items ) );
			Show( doc, "insert pear" );
			// The edit sets Name on the same Item object the list holds, so the list prints the
			// new name.
			doc.Do( new EditObjectCommand( apple, "Name", "green apple" ) );
			Show( doc, "rename apple" );
			// Undo sets the name back to "apple", and Redo below sets "green apple" again.
			doc.Undo();
			Show( doc, "undo" );
			doc.Redo();
			Show( doc, "redo" );

			// The path keeps the document's own ".items" extension, so the resave pass below finds
			// this file.
			string path = Path.Combine( folder, "fruit" + doc.SaveExtension );
			ToolDocument.SaveDocument( doc, path );
			ItemListDocument loaded = (ItemListDocument)ToolDocument.LoadDocument( path, true );
			Console.WriteLine( "loaded {0}: [{1}]", loaded.DisplayFilename, string.Join( ", ", loaded.Items ) );
			RecentFiles.AddRecentFile( path );
			Console.WriteLine( "recent files: {0}", string.Join( ", ", RecentFiles.GetRecentFiles() ) );

			// Resave every item list of the folder, as a batch upgrade would.
			new ExportExecutor( new IExporter[] { new MultiResaveExporter( folder, doc.SaveExtension ) } ).ExecuteExports();
			LogFile.Shutdown();
			return 0;
		}
	}
}
