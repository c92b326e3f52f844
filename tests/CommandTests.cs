/*
 * Tests the undoable commands: list, dictionary and reflection edits that each restore the exact
 * prior state, grouped and sorted commands, and the command stack's rules for undo, redo, merging,
 * the save point, trimming, locking and vetoes. The tests also check the resize offset for each
 * anchor. Step writes "do" and "undo" entries into a shared log so that the order of calls can be
 * asserted. DoAndUndo checks the state after Do and then checks that Undo brings back the snapshot
 * taken before it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ToolFramework.ToolCommands;
using Xunit;

namespace ToolFramework.Tests
{
	public class CommandTests
	{
		/// <summary>
		/// Name starts as "" so undo tests can compare against it, and Tag is typed object for the
		/// tests that check value types.
		/// </summary>
		public class Thing
		{
			public int Value { get; set; }
			public string Name { get; set; } = "";
			public object Tag { get; set; }
		}

		/// <summary>
		/// Moves objects between lists as a list editor's drag and drop does.
		/// </summary>
		class ListMove : MultiListOrderCommand
		{
			/// <summary>
			/// Returns this so several moves chain into one command.
			/// </summary>
			public ListMove Move<T>( T obj, List<T> fromList, List<T> toList, int toIndex ) { AddObject( obj, fromList, toList, toIndex ); return this; }
		}

		/// <summary>
		/// Keeps the order in which commands are done and undone.
		/// </summary>
		class Step : ToolCommand, ICommandSortable
		{
			readonly List<string> m_log;
			readonly string m_name;
			/// <summary>
			/// ValidateDo returns this, so a test can make a step that the stack refuses to run.
			/// </summary>
			public bool Valid = true;
			/// <summary>
			/// SortIndex orders steps under CommandSort.SortCommandsPred.
			/// </summary>
			public Step( List<string> log, string name, int sortIndex = 0 ) { m_log = log; m_name = name; SortIndex = sortIndex; }
			public int SortIndex { get; private set; }
			public override void Do() { m_log.Add( "do " + m_name ); }
			public override void Undo() { m_log.Add( "undo " + m_name ); }
			public override bool ValidateDo() { return Valid; }
			public override string Description { get { return m_name; } }
		}

		static void DoAndUndo( ToolCommand cmd, List<string> list, params string[] afterDo )
		{
			// ToArray copies the contents, so the later Do cannot change the snapshot.
			string[] before = list.ToArray();
			cmd.Do();
			Assert.Equal( afterDo, list );
			cmd.Undo();
			Assert.Equal( before, list );
		}

		[Fact]
		public void ListEdits_EachUndoesExactly()
		{
			List<string> list = new List<string> { "a", "b", "c" };
			DoAndUndo( new ListInsertCommand<string>( "x", list, 1 ), list, "a", "x", "b", "c" );
			// With no index the insert appends.
			DoAndUndo( new ListInsertCommand<string>( "x", list ), list, "a", "b", "c", "x" );
			DoAndUndo( new ListRemoveCommand<string>( "b", list ), list, "a", "c" );
			DoAndUndo( new ListReplaceCommand<string>( "b", "y", list ), list, "a", "y", "c" );
			// Index int.MaxValue moves "a" to the end and int.MinValue moves "c" to the front, so
			// targets outside the list are taken as its ends.
			DoAndUndo( new ListOrderCommand<string>( "a", list, int.MaxValue ), list, "b", "c", "a" );
			DoAndUndo( new ListOrderCommand<string>( "c", list, int.MinValue ), list, "c", "a", "b" );

			List<string> other = new List<string> { "z" };
			// "a" moves within list to index 2, and "b" moves from list to the front of other.
			ListMove move = new ListMove().Move( "a", list, list, 2 ).Move( "b", list, other, 0 );
			move.Do();
			Assert.Equal( new[] { "a", "c" }, list );
			Assert.Equal( new[] { "b", "z" }, other );
			move.Undo();
			Assert.Equal( new[] { "a", "b", "c" }, list );
			Assert.Equal( new[] { "z" }, other );

			MultiListRemoveCommand remove = new MultiListRemoveCommand();
			remove.AddGenericNode( "a", list );
			remove.AddGenericNode( "c", list );
			remove.AddGenericNode( "z", other );
			// Three nodes in two lists count as 2 commands, so nodes are grouped per list.
			Assert.Equal( 2, remove.CommandCount );
			remove.Do();
			Assert.Equal( new[] { "b" }, list );
			Assert.Empty( other );
			remove.Undo();
			Assert.Equal( new[] { "a", "b", "c" }, list );
			Assert.Equal( new[] { "z" }, other );
		}

		[Fact]
		public void ListOrderCommand_SeveralObjectsUndoToTheirOldPlaces()
		{
			List<string> list = new List<string> { "a", "b", "c", "d", "e" };
			ListOrderCommand<string> cmd = new ListOrderCommand<string>( "d", list, 0 );
			cmd.AddObject( "b", int.MaxValue );
			cmd.AddObject( "d", 3 );
			// "d" was added twice but the count is 2, so the second entry for "d" (index 3) does
			// not add a move.
			Assert.Equal( 2, cmd.OrderCount );
			Assert.Equal( "Reorder b (x2)", cmd.Description );
			// From a,b,c,d,e: "d" to index 0 gives d,a,b,c,e, then "b" to the end gives d,a,c,e,b;
			// the index-3 entry for "d" is not applied.
			DoAndUndo( cmd, list, "d", "a", "c", "e", "b" );
		}

		/// <summary>
		/// A canvas resize as an editor writes one: the content offset comes from the anchor.
		/// </summary>
		class CanvasResize : ResizeCommand
		{
			public CanvasResize( int oldWidth, int oldHeight, int newWidth, int newHeight, Anchor anchor )
			{
				// Fills the base class's delta fields from the size change and the anchor; the
				// theory below reads them back through Offset.
				CalculateAdjustLengths( oldWidth, oldHeight, newWidth, newHeight, out m_deltaX, out m_deltaY, anchor );
			}
			public override void Do() {}
			public override void Undo() {}
			public override string Description { get { return "Resize Canvas"; } }
		}

		static EditObjectCommand Set( object obj, string property, object value, bool canMerge = false )
		{
			// CanMerge is false unless asked for, so each edit stays its own undo step.
			return new EditObjectCommand( obj, property, value ) { CanMerge = canMerge };
		}

		[Fact]
		public void UndoRedo_ThroughTheDocumentsCommandStack()
		{
			TestDoc doc = new TestDoc();
			ToolCommandStack stack = doc.CommandStack;
			doc.Do( Set( doc, "Name", "a" ) );
			doc.Do( Set( doc, "Name", "b" ) );
			Assert.Equal( "Undo Edit Name", stack.UndoDescription );
			// With nothing to redo, the text is the bare "Redo".
			Assert.Equal( "Redo", stack.RedoDescription );

			doc.Undo();
			Assert.Equal( "a", doc.Name );
			Assert.Equal( "Redo Edit Name", stack.RedoDescription );
			doc.Redo();
			Assert.Equal( "b", doc.Name );

			stack.SaveChanges();
			// SaveChanges marks the current point as saved. Undoing away from it sets HasChanges,
			// and redoing back clears it.
			Assert.False( stack.HasChanges );
			doc.Undo();
			Assert.True( stack.HasChanges );
			doc.Redo();
			Assert.False( stack.HasChanges );

			stack.IsLocked = true;
			doc.Undo();
			doc.Do( Set( doc, "Name", "locked" ) );
			stack.Clear();
			// While the stack is locked, Undo, Do and Clear all leave it unchanged, so Name stays
			// "b" and the undo entries survive until unlocked.
			Assert.Equal( "b", doc.Name );
			stack.IsLocked = false;
			Assert.True( stack.CanUndo );
			stack.Clear();
			Assert.False( stack.CanUndo );
			Assert.Equal( "Undo", stack.UndoDescription );

			List<int> tags = new List<int>();
			doc.OnDocChangedEvent += ( d, cmd ) => tags.AddRange( cmd.Tags );
			// DoNothing raises OnDocChangedEvent with a command carrying tags 7 and 8, but adds no
			// undo step and sets no changes.
			doc.DoNothing( new[] { 7, 8 } );
			Assert.Equal( new[] { 7, 8 }, tags );
			Assert.False( stack.CanUndo );
			Assert.False( stack.HasChanges );
		}

		[Fact]
		public void CommandStack_SavePointDropsWithTheRedoBranch()
		{
			Thing thing = new Thing();
			ToolCommandStack stack = new ToolCommandStack();
			stack.Do( Set( thing, "Value", 1 ) );
			stack.Do( Set( thing, "Value", 2 ) );
			stack.SaveChanges();
			stack.Undo();
			// Doing a new edit after the undo drops the redo branch, and the save point was in
			// that branch.
			stack.Do( Set( thing, "Value", 3 ) );
			Assert.False( stack.CanRedo );
			Assert.True( stack.HasChanges );
			stack.Undo();
			Assert.Equal( 1, thing.Value );
			// Back at value 1, the stack still has changes because the saved state can no longer
			// be reached.
			Assert.True( stack.HasChanges );
			stack.HasChanges = true;
			stack.Redo();
			stack.SaveChanges();
			Assert.False( stack.HasChanges );
		}

		[Fact]
		public void CommandStack_MergesOnlyInsideTheWindow()
		{
			Thing thing = new Thing();
			ToolCommandStack stack = new ToolCommandStack();
			// Only the first edit is mergeable; the next two, one on another property, merge into
			// it, so the undo text becomes "Edit Properties".
			stack.Do( Set( thing, "Value", 1, true ) );
			stack.Do( Set( thing, "Value", 2 ) );
			stack.Do( Set( thing, "Name", "n" ) );
			Assert.Equal( "Undo Edit Properties", stack.UndoDescription );
			// After this 600 ms pause the next edit is kept as a separate step.
			Thread.Sleep( 600 );
			stack.Do( Set( thing, "Value", 3 ) );
			stack.Undo();
			Assert.Equal( 2, thing.Value );
			stack.Undo();
			// The second Undo undoes all three merged edits at once, bringing back Value 0 and
			// Name "".
			Assert.Equal( 0, thing.Value );
			Assert.Equal( "", thing.Name );
			Assert.False( stack.CanUndo );
		}

		[Fact]
		public void CommandStack_TrimsPastMaxCmdsAndShiftsTheSavePoint()
		{
			Thing thing = new Thing();
			// With MaxCmds 2, a third Do drops the oldest command.
			ToolCommandStack stack = new ToolCommandStack { MaxCmds = 2 };
			stack.Do( Set( thing, "Value", 1 ) );
			stack.SaveChanges();
			stack.Do( Set( thing, "Value", 2 ) );
			stack.Do( Set( thing, "Value", 3 ) );
			stack.Undo();
			stack.Undo();
			Assert.False( stack.CanUndo );
			Assert.Equal( 1, thing.Value );
			// The save point was right after value 1, which is now the bottom of the stack after
			// the trim, so the stack is clean there.
			Assert.False( stack.HasChanges );

			stack.SaveChanges();
			stack.Do( Set( thing, "Value", 4 ) );
			stack.Do( Set( thing, "Value", 5 ) );
			stack.Do( Set( thing, "Value", 6 ) );
			stack.Undo();
			stack.Undo();
			Assert.Equal( 4, thing.Value );
			// Commands 4, 5 and 6 trimmed the stack to 5 and 6. The bottom is now the state after
			// 4, which was never saved, so changes remain.
			Assert.True( stack.HasChanges );
		}

		[Fact]
		public void CommandStack_VetoedOrInvalidStepChangesNothing()
		{
			Thing thing = new Thing();
			ToolCommandStack stack = new ToolCommandStack();
			List<string> states = new List<string>();
			bool allow = false;
			// The handler gets the command and its state, and returning false vetoes the step.
			stack.commandStackChangingEvent += ( cmd, state ) => { states.Add( state.ToString() ); return allow; };
			stack.Do( Set( thing, "Value", 1 ) );
			Assert.Equal( 0, thing.Value );
			Assert.False( stack.CanUndo );
			// A vetoed Do changes nothing and leaves nothing to undo, and IsExecuting is false
			// again afterwards.
			Assert.False( stack.IsExecuting );

			allow = true;
			stack.Do( Set( thing, "Value", 1 ) );
			allow = false;
			stack.Undo();
			Assert.Equal( 1, thing.Value );
			// Three calls reached the handler: the vetoed Do, the allowed Do, and the vetoed Undo,
			// which left Value at 1.
			Assert.Equal( new[] { "Doing", "Doing", "Undoing" }, states );

			stack.Do( new Step( new List<string>(), "invalid" ) { Valid = false } );
			// A step whose ValidateDo is false never reaches the handler, so the count stays 3.
			Assert.Equal( 3, states.Count );
		}

		[Fact]
		public void PropertyEdits_ByReflection()
		{
			List<string> sets = new List<string>();
			Thing thing = new Thing();
			EditObjectCommand cmd = new EditObjectCommand( thing, "Name", "n" );
			cmd.AddEdit( "Value", 5 );
			cmd.AddEdit( "Missing", 1 );
			cmd.AddEdit( "Value", "not an int" );
			cmd.AddEdit( "Tag", "any object" );
			// The edits on the missing property and the string for int Value are not counted. The
			// string for the object-typed Tag is counted, giving 3 edits.
			Assert.Equal( 3, cmd.EditCount );
			// Several edits give the general description "Edit Properties".
			Assert.Equal( "Edit Properties", cmd.Description );
			cmd.Do();
			Assert.Equal( "n", thing.Name );
			Assert.Equal( 5, thing.Value );
			Assert.Equal( "any object", thing.Tag );
			cmd.Undo();
			Assert.Equal( "", thing.Name );
			Assert.Equal( 0, thing.Value );
			Assert.Null( thing.Tag );

			Thing other = new Thing();
			EditObjectsCommand cmds = new EditObjectsCommand( thing, "Value", 3 );
			cmds.AddEdit( other, "Value", 4 );
			cmds.AddEdit( other, "Value", 4L );
			cmds.AddEdit( other, "Tag", "exact type only" );
			cmds.AddEdit( other, "Missing", 1 );
			Thing unnamed = new Thing { Name = null };
			cmds.AddEdit( unnamed, "Name", "n" );
			// Five edits are added after the first. Only the int on other's Value and the Name on
			// unnamed count, giving 3. The long value, the string for Tag and the missing property
			// do not count.
			Assert.Equal( 3, cmds.EditCount );
			cmds.Do();
			Assert.Equal( 3, thing.Value );
			Assert.Equal( 4, other.Value );
			Assert.Equal( "n", unnamed.Name );
			cmds.Undo();
			Assert.Equal( 0, thing.Value );
			Assert.Equal( 0, other.Value );
			// Undo sets the null Name back to null.
			Assert.Null( unnamed.Name );
		}

		class LoggedEdit : EditObjectCommand
		{
			public List<string> Log = new List<string>();
			public LoggedEdit( object obj, string property, object value ) : base( obj, property, value ) {}
			/// <summary>
			/// Called on each property set with the old and new value, so the log shows every set
			/// made by Do and Undo.
			/// </summary>
			public override void OnSetValue( object obj, object newValue, object oldValue ) { Log.Add( oldValue + ">" + newValue ); }
		}

		[Fact]
		public void EditObjectCommand_MergeKeepsTheFirstOldValueAndReportsEachSet()
		{
			Thing thing = new Thing();
			LoggedEdit first = new LoggedEdit( thing, "Value", 1 ) { CanMerge = true };
			Assert.True( first.Merge( new EditObjectCommand( thing, "Value", 2 ) ) );
			Assert.True( first.Merge( new EditObjectCommand( thing, "Name", "n" ) ) );
			// A different object is refused, as is, on the next line, merging into a command whose
			// own CanMerge is false.
			Assert.False( first.Merge( new EditObjectCommand( new Thing(), "Value", 3 ) ) );
			Assert.False( new EditObjectCommand( thing, "Value", 1 ).Merge( first ) );
			first.Do();
			Assert.Equal( 2, thing.Value );
			first.Undo();
			Assert.Equal( 0, thing.Value );
			Assert.Equal( "", thing.Name );
			// After merging, Do goes from the first old value 0 to the last new value 2, and Name
			// from "" to "n". Undo then reverses both.
			Assert.Equal( new[] { "0>2", ">n", "2>0", "n>" }, first.Log );
		}

		[Fact]
		public void DictionaryEdits_EachUndoesExactly()
		{
			Dictionary<string, int> dict = new Dictionary<string, int> { { "a", 1 } };
			ToolCommand[] cmds =
			{
				new DictionaryAddCommand<string, int>( dict, "b", 2 ),
				new DictionarySetCommand<string, int>( dict, "a", 5 ),
				new DictionaryRemoveCommand<string, int>( dict, "a" ),
				new DictionaryRemoveCommand<string, int>( dict, "missing" ),
				new DictionaryEditCommand<string, int>( dict, "a", "renamed" ),
			};
			// Removing a missing key leaves the dictionary as it was, and the edit command renames
			// the key while keeping its value.
			string[] after = { "a=1 b=2", "a=5", "", "a=1", "renamed=1" };
			for ( int i = 0; i < cmds.Length; ++i )
			{
				cmds[i].Do();
				Assert.Equal( after[i], string.Join( " ", SortedEntries( dict ) ) );
				cmds[i].Undo();
				Assert.Equal( "a=1", string.Join( " ", SortedEntries( dict ) ) );
			}
		}

		/// <summary>
		/// The entries are sorted so the check does not depend on the dictionary's enumeration
		/// order.
		/// </summary>
		static List<string> SortedEntries( Dictionary<string, int> dict )
		{
			List<string> entries = new List<string>();
			foreach ( KeyValuePair<string, int> entry in dict )
				entries.Add( entry.Key + "=" + entry.Value );
			entries.Sort();
			return entries;
		}

		[Fact]
		public void Grouping_MultiCommandMultiPropertyEditAndSort()
		{
			List<string> log = new List<string>();
			Step a = new Step( log, "a", 1 ), b = new Step( log, "b", 3 );
			a.Tags.Add( 4 );
			MultiCommand group = new MultiCommand( "Group" );
			group.AddCommand( a );
			group.AddCommand( b );
			group.AddCommand( a );
			// The group's Tags collect the tags of its commands.
			Assert.Equal( new[] { 4 }, group.Tags );
			Assert.True( group.HasCommandType( typeof( Step ) ) );
			// The type check matches the exact type only, so the base type ToolCommand is not
			// found.
			Assert.False( group.HasCommandType( typeof( ToolCommand ) ) );
			group.Do();
			group.Undo();
			group.ExecutePolicy = MultiCommand.eExecutePolicy.InOrder;
			group.Undo();
			// "a" was added twice but runs once. By default Undo runs in reverse order (b, a);
			// under InOrder it runs in add order (a, b).
			Assert.Equal( new[] { "do a", "do b", "undo b", "undo a", "undo a", "undo b" }, log );
			b.Valid = false;
			// The group is invalid as soon as any one of its commands is.
			Assert.False( group.ValidateDo() );

			TestDoc doc = new TestDoc();
			MultiPropertyEdit edits = new MultiPropertyEdit();
			edits.Do( Set( doc, "Name", "n" ) );
			edits.Do( Set( doc, "Platforms", 1 ) );
			// The collected edits are pushed as one undo step labelled "Batch", so the single Undo
			// below restores Name "" and Platforms 3.
			edits.PerformEdits( doc, "Batch" );
			Assert.Equal( "Undo Batch", doc.CommandStack.UndoDescription );
			doc.Undo();
			Assert.Equal( "", doc.Name );
			Assert.Equal( 3, doc.Platforms );
			Assert.False( doc.CommandStack.CanUndo );

			List<ToolCommand> sorted = new List<ToolCommand> { Set( doc, "Name", "x" ), a, b };
			sorted.Sort( CommandSort.SortCommandsPred );
			// The sortable steps come first with the higher SortIndex leading (b with 3, then a
			// with 1), and the plain edit comes last.
			Assert.Equal( new ToolCommand[] { b, a, sorted[2] }, sorted );
			Assert.IsType<EditObjectCommand>( sorted[2] );
		}

		[Fact]
		public void MultiPropertyEdit_OneEditKeepsItsOwnDescription()
		{
			TestDoc doc = new TestDoc();
			MultiPropertyEdit edits = new MultiPropertyEdit();
			// With no edits, nothing is pushed.
			edits.PerformEdits( doc, "Nothing" );
			Assert.False( doc.CommandStack.CanUndo );
			edits.Do( Set( doc, "Name", "n" ) );
			edits.PerformEdits( doc, "Batch" );
			// A single edit is pushed under its own description rather than the batch name.
			Assert.Equal( "Undo Edit Name", doc.CommandStack.UndoDescription );
		}

		/// <summary>
		/// From 10x10 to 16x14, the width grows by 6 and the height by 4. X is 0, -3 or -6 for
		/// left, middle or right anchors, and Y is -4, -2 or 0 for top, middle or bottom. Center,
		/// for example, gives (-3, -2).
		/// </summary>
		[Theory]
		[InlineData( ResizeCommand.Anchor.TopLeft, 0, -4 )]
		[InlineData( ResizeCommand.Anchor.Top, -3, -4 )]
		[InlineData( ResizeCommand.Anchor.TopRight, -6, -4 )]
		[InlineData( ResizeCommand.Anchor.Left, 0, -2 )]
		[InlineData( ResizeCommand.Anchor.Center, -3, -2 )]
		[InlineData( ResizeCommand.Anchor.Right, -6, -2 )]
		[InlineData( ResizeCommand.Anchor.BottomLeft, 0, 0 )]
		[InlineData( ResizeCommand.Anchor.Bottom, -3, 0 )]
		[InlineData( ResizeCommand.Anchor.BottomRight, -6, 0 )]
		public void ResizeArithmetic_OffsetForEachAnchor( ResizeCommand.Anchor anchor, float x, float y )
		{
			Assert.Equal( new Microsoft.DirectX.Vector2( x, y ), new CanvasResize( 10, 10, 16, 14, anchor ).Offset );
		}
	}
}
