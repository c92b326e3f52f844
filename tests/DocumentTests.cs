using System.IO;
using ToolFramework.ToolCommands;
using Xunit;

namespace ToolFramework.Tests
{
	public class DocumentTests : TempFolderTest
	{
		[Fact]
		public void J1_SaveAndLoad_RoundTripUntypedAndTyped()
		{
			TestDoc doc = new TestDoc { Name = "level" };
			doc.Items.Add( "a" );
			doc.Do( new EditObjectCommand( doc, "Name", "level1" ) );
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
		}

		[Fact]
		public void SaveDocument_WritesDependentsAtEveryDepth()
		{
			foreach ( string name in new[] { "root", "child", "grand" } )
				ToolDocument.SaveDocument( new TestDoc { Name = name }, PathOf( name + ".tdoc" ) );
			TestDoc root = ToolDocument.LoadDocument<TestDoc>( PathOf( "root.tdoc" ), false );
			TestDoc child = root.LoadDependent<TestDoc>( PathOf( "child.tdoc" ) );
			TestDoc grand = child.LoadDependent<TestDoc>( PathOf( "grand.tdoc" ) );
			grand.Do( new EditObjectCommand( grand, "Name", "changed" ) );
			Assert.True( root.Dirty );

			ToolDocument.SaveDocument( root, root.Filepath );
			Assert.False( root.Dirty );
			Assert.Equal( "changed", ToolDocument.LoadDocument<TestDoc>( PathOf( "grand.tdoc" ), false ).Name );
		}
	}
}
