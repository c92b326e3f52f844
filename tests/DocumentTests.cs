/*
 * Tests saving and loading TestDoc and PatchedDoc files in a temporary folder reached through Dir
 * and PathOf. The tests cover plain and typed round trips, unknown XML surviving a resave, and
 * dependent documents loaded under a root. They also cover version patching with a backup, load
 * errors that reach the caller, and smaller details such as filenames, type tags and read-only
 * files. LoadFamily builds the three-level chain of dependents that two of the tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sys.Utils;
using ToolFramework.ToolCommands;
using Xunit;

namespace ToolFramework.Tests
{
	public class DocumentTests : TempFolderTest
	{
		[Fact]
		public void SaveAndLoad_RoundTripUntypedAndTyped()
		{
			TestDoc doc = new TestDoc { Name = "level" };
			doc.Items.Add( "a" );
			doc.Do( new EditObjectCommand( doc, "Name", "level1" ) );
			// An unsaved document with an edit displays "Untitled" with the dirty mark.
			Assert.Equal( "Untitled*", doc.DisplayFilename );

			string path = PathOf( "one.tdoc" );
			ToolDocument.SaveDocument( doc, path );
			Assert.False( doc.Dirty );
			Assert.Equal( "one.tdoc", doc.DisplayFilename );
			Assert.Equal( path, doc.Filepath );

			TestDoc loaded = (TestDoc)ToolDocument.LoadDocument( path, false );
			Assert.Equal( "level1", loaded.Name );
			Assert.Equal( new[] { "a" }, loaded.Items );
			Assert.Equal( 1, loaded.Loads );
			Assert.Equal( "one.tdoc", loaded.Filename );

			string typedPath = PathOf( "two.tdoc" );
			ToolDocument.SaveDocument<TestDoc>( loaded, typedPath );
			TestDoc typed = ToolDocument.LoadDocument<TestDoc>( typedPath, false );
			Assert.Equal( "level1", typed.Name );
			Assert.Equal( typedPath, typed.Filepath );

			// An unknown element is inserted before Name. Loading and resaving must keep it,
			// attribute included.
			File.WriteAllText( path, File.ReadAllText( path ).Replace( "<Name>", "<Extra a=\"1\">kept</Extra><Name>" ) );
			ToolDocument resaved = ToolDocument.LoadDocument( path, false );
			ToolDocument.SaveDocument( resaved, path );
			Assert.Contains( "<Extra a=\"1\">kept</Extra>", File.ReadAllText( path ) );
		}

		/// <summary>
		/// Loads root.tdoc, its dependent child.tdoc, and the child's dependent grand.tdoc.
		/// </summary>
		TestDoc LoadFamily( out TestDoc child, out TestDoc grand )
		{
			foreach ( string name in new[] { "root", "child", "grand" } )
				ToolDocument.SaveDocument( new TestDoc { Name = name }, PathOf( name + ".tdoc" ) );
			TestDoc root = ToolDocument.LoadDocument<TestDoc>( PathOf( "root.tdoc" ), false );
			// Each dependent is loaded through its parent, making a chain root, child, grand.
			child = root.LoadDependent<TestDoc>( PathOf( "child.tdoc" ) );
			grand = child.LoadDependent<TestDoc>( PathOf( "grand.tdoc" ) );
			return root;
		}

		[Fact]
		public void SaveDocument_WritesDependentsAtEveryDepth()
		{
			TestDoc child, grand;
			TestDoc root = LoadFamily( out child, out grand );
			grand.Do( new EditObjectCommand( grand, "Name", "changed" ) );
			// An edit in the grandchild makes the root dirty.
			Assert.True( root.Dirty );

			ToolDocument.SaveDocument( root, root.Filepath );
			Assert.False( root.Dirty );
			// Saving the root also writes the grandchild's change to its own file.
			Assert.Equal( "changed", ToolDocument.LoadDocument<TestDoc>( PathOf( "grand.tdoc" ), false ).Name );
		}

		string SaveAtVersion( int version )
		{
			string path = PathOf( "patched.tdoc" );
			ToolDocument.SaveDocument( new PatchedDoc { Name = "old" }, path );
			// PatchedDoc saves at version 2, and that number is replaced to simulate an older or
			// bad file.
			File.WriteAllText( path, File.ReadAllText( path ).Replace( "<Version>2</Version>", "<Version>" + version + "</Version>" ) );
			return path;
		}

		[Fact]
		public void PatchOnLoad_RunsTheEmbeddedChainAndKeepsABackup()
		{
			string path = SaveAtVersion( 0 );
			PatchedDoc doc = (PatchedDoc)ToolDocument.LoadDocument( path, true );
			Assert.Equal( "old", doc.Name );
			Assert.Equal( 1, doc.Loads );
			Assert.Contains( "<Version>2</Version>", File.ReadAllText( path ) );
			// With the second argument true, a version-0 file is loaded and rewritten at version
			// 2, and the old text is kept in a ".bak" file beside it.
			Assert.Contains( "<Version>0</Version>", File.ReadAllText( path + ".bak" ) );
		}

		[Fact]
		public void PatchOnLoad_VersionErrorReachesTheCaller()
		{
			// Version 1 throws, carrying the type, the version found and the expected 2; version
			// -1 below throws too.
			InvalidToolDocumentVersionException e = Assert.Throws<InvalidToolDocumentVersionException>( () => ToolDocument.LoadDocument<PatchedDoc>( SaveAtVersion( 1 ), false ) );
			Assert.Equal( typeof( PatchedDoc ), e.DocumentType );
			Assert.Equal( 1, e.Version );
			Assert.Equal( 2, e.ExpectedVersion );

			e = Assert.Throws<InvalidToolDocumentVersionException>( () => ToolDocument.LoadDocument( SaveAtVersion( -1 ), true ) );
			Assert.Equal( -1, e.Version );
		}

		[Fact]
		public void LoadDocument_BrokenXmlReachesTheCaller()
		{
			File.WriteAllText( PathOf( "broken.tdoc" ), "<ToolDocument" );
			Assert.Throws<InvalidOperationException>( () => ToolDocument.LoadDocument<TestDoc>( PathOf( "broken.tdoc" ), true ) );
		}

		[Fact]
		public void Dependents_OneInstancePerPathAndChangesReachTheParent()
		{
			TestDoc child, grand;
			TestDoc root = LoadFamily( out child, out grand );
			// A path with a "." segment still finds the instance already loaded.
			Assert.Same( child, root.LoadDependent<TestDoc>( Path.Combine( Dir, ".", "child.tdoc" ) ) );
			Assert.True( root.IsDependent( grand ) );
			Assert.False( grand.IsDependent( root ) );
			Assert.Same( root, grand.RootDoc );
			Assert.Same( child, grand.ParentDoc );

			List<ToolDocument> changed = new List<ToolDocument>();
			root.OnDocChangedEvent += ( doc, cmd ) => changed.Add( doc );
			grand.Do( new ToolCommands.EditObjectCommand( grand, "Name", "edited" ) );
			// The root's handler sees the change as coming from the grandchild.
			Assert.Equal( new[] { grand }, changed );
			Assert.True( root.Dirty );
			Assert.Equal( "root.tdoc*", root.DisplayFilename );

			root.OnDocChangingEvent += ( doc, cmd, state ) => false;
			// A root changing handler returning false vetoes the grandchild's edit, so Name and
			// the change list stay as they were.
			grand.Do( new ToolCommands.EditObjectCommand( grand, "Name", "vetoed" ) );
			Assert.Equal( "edited", grand.Name );
			Assert.Single( changed );

			root.UnloadDependent( child );
			Assert.False( root.IsDependent( grand ) );
			// Unloading the child also drops the grandchild from the root, and the root is no
			// longer dirty.
			Assert.False( root.Dirty );
		}

		[Fact]
		public void DocumentDetails()
		{
			TestDoc doc = new TestDoc();
			Assert.True( doc.IsValidFilename( "a.tdoc" ) );
			// A name with a space or an empty name is refused.
			Assert.False( doc.IsValidFilename( "a b.tdoc" ) );
			Assert.False( doc.IsValidFilename( "" ) );
			Assert.NotEqual( doc.InstanceID, new TestDoc().InstanceID );
			Assert.Throws<Exception>( () => doc.ExportDocument( new List<Platform> { Platform.PC } ) );
			Assert.Equal( "test", ToolDocumentTypes.FindTag( typeof( TestDoc ) ) );
			Assert.Equal( "patched", ToolDocumentTypes.FindTag( typeof( PatchedDoc ) ) );
			Assert.Null( ToolDocumentTypes.FindTag( typeof( ToolDocument ) ) );
			// Only the two registered types have tags, listed in registration order.
			Assert.Equal( new[] { typeof( TestDoc ), typeof( PatchedDoc ) }, ToolDocumentTypes.DocTypes );

			Assert.True( doc.CanModify );
			ToolDocument.SaveDocument( doc, PathOf( "ro.tdoc" ) );
			Assert.True( doc.CanModify );
			new FileInfo( doc.Filepath ).IsReadOnly = true;
			// CanModify follows the saved file's read-only flag.
			Assert.False( doc.CanModify );
		}
	}
}
