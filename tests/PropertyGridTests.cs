/*
 * Drives the property-grid support types (string-list converters, custom property descriptors,
 * track-bar, tag and file editors) without a PropertyGrid. GridContext stands in for the grid: it
 * gives converters and editors the selected object or objects and the property descriptor, and it
 * serves as the editor service. Its DropDownControl runs a test callback synchronously, so a test
 * can move a track bar the way a user would before the editor reads the result. Modal editors
 * really call ShowDialog, so each test queues its dialog actions with Ui.OnDialog before making
 * the call that opens the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Core.Sys.Utils;
using ToolFramework.Forms;
using Xunit;

namespace ToolFramework.Tests
{
	/// <summary>
	/// What a property grid hands a converter or editor: the selected object (or objects), the
	/// property, and the editor service that shows drop-downs and dialogs.
	/// </summary>
	class GridContext : ITypeDescriptorContext, IWindowsFormsEditorService
	{
		/// <summary>
		/// A multi-selection arrives as an object[]. TypeDescriptor.GetProperties on the array
		/// would describe the array type itself, so the descriptor is looked up on its first
		/// element. The indexer yields null for a property name that is not found.
		/// </summary>
		public GridContext( object instance, string property )
		{
			Instance = instance;
			object[] several = instance as object[];
			PropertyDescriptor = TypeDescriptor.GetProperties( several != null ? several[0] : instance )[property];
		}
		public object Instance { get; private set; }
		public PropertyDescriptor PropertyDescriptor { get; private set; }
		public IContainer Container { get { return null; } }
		/// <summary>
		/// Only the editor service is offered. Any other service request yields null.
		/// </summary>
		public object GetService( Type serviceType ) { return serviceType == typeof( IWindowsFormsEditorService ) ? this : null; }
		public bool OnComponentChanging() { return true; }
		public void OnComponentChanged() {}

		/// <summary>
		/// Test hook for drop-down editing. Whatever it leaves on the control when it returns is
		/// what the editor reads back.
		/// </summary>
		public Action<Control> OnDropDown;
		public void DropDownControl( Control control ) { if ( OnDropDown != null ) OnDropDown( control ); }
		public void CloseDropDown() {}
		/// <summary>
		/// This shows a real modal dialog and blocks until it closes, so a closing action must
		/// already be queued.
		/// </summary>
		public DialogResult ShowDialog( Form dialog ) { return dialog.ShowDialog(); }
	}

	public class PropertyGridTests
	{
		public class Tagged
		{
			/// <summary>
			/// The converter is attached with the attribute, so the grid context at 351 finds it
			/// through the Tags descriptor.
			/// </summary>
			[TypeConverter( typeof( StringListConverter ) )]
			public List<string> Tags { get; set; } = new List<string>();
		}

		[Fact]
		public void StringListConverter_MultiSelectionEditReturnsTheListItAssigned()
		{
			Tagged a = new Tagged(), b = new Tagged();
			GridContext context = new GridContext( new object[] { a, b }, "Tags" );
			// The entries are trimmed and the empty middle one is dropped. With a multi-selection
			// context, the one resulting list object is also assigned to every selected object,
			// which the two Assert.Same checks confirm.
			object result = new StringListConverter().ConvertFrom( context, null, " x, ,y " );
			Assert.Equal( new[] { "x", "y" }, (List<string>)result );
			Assert.Same( result, a.Tags );
			Assert.Same( result, b.Tags );
		}

		public class Target
		{
			[Category( "Look" ), Description( "Shown size" )]
			public int Size { get; set; } = 3;
			public string Fixed { get { return "f"; } }
		}

		[Fact]
		public void CustomProperties_ShownBeforeTheirOwnAndEditedThroughDescriptors()
		{
			Target target = new Target();
			// Mixes a free-standing property (name, category, description, value) with properties
			// reflected from a Target instance.
			Custom_Properties props = new Custom_Properties();
			CustomProperty speed = new CustomProperty( "Speed", "Motion", "How fast", 1.5f );
			props.Add( speed );
			props.Add( new CustomProperty( typeof( Target ).GetProperty( "Size" ), target ) );
			// Inserting at 0 twice puts Locked first and Fixed second, pushing Speed to index 2.
			props.Insert( 0, new CustomProperty( typeof( Target ).GetProperty( "Fixed" ), target ) );
			props.Insert( 0, new CustomProperty( "Locked", "", "", "x" ) { IsReadOnly = true } );
			Assert.Equal( 2, props.IndexOf( speed ) );

			PropertyDescriptorCollection pds = props.GetProperties( new Attribute[0] );
			// The four custom properties come first, in list order. After them come descriptors
			// for the collection's own public properties, such as Count.
			Assert.Equal( new[] { "Locked", "Fixed", "Speed", "Size" }, pds.Cast<PropertyDescriptor>().Take( 4 ).Select( pd => pd.DisplayName ) );
			Assert.Contains( "Count", pds.Cast<PropertyDescriptor>().Skip( 4 ).Select( pd => pd.Name ) );

			PropertyDescriptor speedPd = pds["Speed"];
			// The free-standing property takes its type from the value it was given, 1.5f. Its
			// descriptor reads and writes CustomProperty.Value, whatever component is passed in.
			Assert.Equal( typeof( float ), speedPd.PropertyType );
			Assert.Equal( "Motion", speedPd.Category );
			Assert.Equal( "How fast", speedPd.Description );
			Assert.False( speedPd.IsReadOnly );
			Assert.True( pds["Locked"].IsReadOnly );
			Assert.Equal( 1.5f, speedPd.GetValue( props ) );
			speedPd.SetValue( props, 2.5f );
			Assert.Equal( 2.5f, speed.Value );

			PropertyDescriptor sizePd = pds["Size"];
			// For a reflected property, the type, category and description come from the
			// PropertyInfo and its attributes. SetValue writes through to the target object, not
			// to props.
			Assert.Equal( typeof( int ), sizePd.PropertyType );
			Assert.Equal( "Look", sizePd.Category );
			Assert.Equal( "Shown size", sizePd.Description );
			Assert.False( sizePd.IsReadOnly );
			Assert.Equal( 3, sizePd.GetValue( props ) );
			sizePd.SetValue( props, 7 );
			Assert.Equal( 7, target.Size );
			// A getter-only property is read-only, and with no attributes its category and
			// description are null.
			Assert.True( pds["Fixed"].IsReadOnly );
			Assert.Null( pds["Fixed"].Category );
			Assert.Null( pds["Fixed"].Description );
		}

		[Fact]
		public void StringLists_ConvertBothWaysAndShowAMultiSelectionsUnion()
		{
			StringListConverter converter = new StringListConverter();
			Assert.True( converter.CanConvertFrom( typeof( string ) ) );
			// The trailing empty entry is dropped as well. ConvertTo joins the entries with a
			// comma and a space, and a non-string source throws NotSupportedException.
			Assert.Equal( new[] { "a", "b" }, (List<string>)converter.ConvertFrom( " a, ,b ," ) );
			Assert.Equal( "a, b", converter.ConvertTo( new List<string> { "a", "b" }, typeof( string ) ) );
			Assert.Throws<NotSupportedException>( () => converter.ConvertFrom( 5 ) );

			Tagged first = new Tagged { Tags = { "a", "b" } }, second = new Tagged { Tags = { "b", "c" } };
			// With a multi-selection context, the displayed text is the union of every selected
			// object's tags in first-seen order: a, b from first, then c from second. It is not
			// only the list passed in.
			Assert.Equal( "a, b, c", converter.ConvertTo( new GridContext( new object[] { first, second }, "Tags" ), null, first.Tags, typeof( string ) ) );

			// Strings pass through unchanged. Standard values are offered but are not exclusive,
			// so the grid still accepts typed text.
			StandardValuesTypeConverter standard = new StandardValuesTypeConverter();
			Assert.Equal( "x", standard.ConvertFrom( "x" ) );
			Assert.True( standard.GetStandardValuesSupported( null ) );
			Assert.False( standard.GetStandardValuesExclusive( null ) );
		}

		public class Tuned
		{
			/// <summary>
			/// Judging by the asserts below, the track bar for Gain runs from 0 * 10 to 10 * 10,
			/// that is 0 to 100, with one tick per tenth.
			/// </summary>
			[ScalarExtents( 0, 10, 10 )]
			public float Gain { get; set; }
			/// <summary>
			/// For Steps this gives a bar from -50 to 50.
			/// </summary>
			[ScalarExtents( -5, 5, 10 )]
			public int Steps { get; set; }
			/// <summary>
			/// Loose and Count have no ScalarExtents. The bar then spans 0 to 10 and shows the
			/// value unscaled.
			/// </summary>
			public float Loose { get; set; }
			public int Count { get; set; }
		}

		class LevelFileEditor : FileBrowseGridObjectEditor
		{
			public LevelFileEditor( string folder ) : base( folder ) {}
		}

		[Fact]
		public void GridEditors_TrackBarsTagsFilesAndEmpty()
		{
			int[] seen = null;
			// Records the bar's minimum, maximum and starting value when the drop-down opens, then
			// moves the bar to the given position.
			Func<int, Action<Control>> slideTo = value => control => { TrackBar bar = (TrackBar)control; seen = new[] { bar.Minimum, bar.Maximum, bar.Value }; bar.Value = value; };
			GridContext gain = new GridContext( new Tuned(), "Gain" );
			gain.OnDropDown = slideTo( 72 );
			TrackBarFloatEditor floatEditor = new TrackBarFloatEditor();
			Assert.Equal( UITypeEditorEditStyle.DropDown, floatEditor.GetEditStyle( gain ) );
			// 3.5 opens the bar at 35 on 0..100. Moving the bar to 72 returns 72 / 10 = 7.2.
			Assert.Equal( 7.2f, floatEditor.EditValue( gain, gain, 3.5f ) );
			Assert.Equal( new[] { 0, 100, 35 }, seen );

			GridContext steps = new GridContext( new Tuned(), "Steps" );
			steps.OnDropDown = slideTo( 35 );
			// 3 opens the bar at 30 on -50..50. Moving it to 35 returns the int 3.
			Assert.Equal( 3, new TrackBarIntEditor().EditValue( steps, steps, 3 ) );
			Assert.Equal( new[] { -50, 50, 30 }, seen );
			// A value that is not an int, or a null provider, is returned as given.
			Assert.Equal( 3.5f, new TrackBarIntEditor().EditValue( steps, steps, 3.5f ) );
			Assert.Equal( 4, new TrackBarIntEditor().EditValue( steps, null, 4 ) );

			GridContext loose = new GridContext( new Tuned(), "Loose" ), count = new GridContext( new Tuned(), "Count" );
			loose.OnDropDown = count.OnDropDown = slideTo( 8 );
			// Without extents, the value 5 opens the bar at 5 on 0..10, and position 8 returns 8
			// unscaled.
			Assert.Equal( 8f, floatEditor.EditValue( loose, loose, 5f ) );
			Assert.Equal( new[] { 0, 10, 5 }, seen );
			Assert.Equal( 8, new TrackBarIntEditor().EditValue( count, count, 5 ) );
			Assert.Equal( new[] { 0, 10, 5 }, seen );

			// The dialog's second column shows each tag's hash. The script adds a tag, which goes
			// to the end of the list. Row 1 is then b, so removing it leaves a and New Tag when OK
			// is clicked.
			Ui.OnDialog( form => form is EditTagsForm, form =>
			{
				ListView list = (ListView)form.Controls.Find( "listViewTags", true )[0];
				Assert.Equal( Util.HashString( "a" ).ToString(), list.Items[0].SubItems[1].Text );
				( (Button)form.Controls.Find( "buttonAddTag", true )[0] ).PerformClick();
				list.Items[1].Selected = true;
				( (Button)form.Controls.Find( "buttonRemoveTag", true )[0] ).PerformClick();
				( (Button)form.Controls.Find( "buttonOK", true )[0] ).PerformClick();
			} );
			TagSet_Editor tagEditor = new TagSet_Editor();
			Assert.Equal( UITypeEditorEditStyle.Modal, tagEditor.GetEditStyle( null ) );
			Assert.Equal( new[] { "a", "New Tag" }, (List<string>)tagEditor.EditValue( null, null, new List<string> { "a", "b" } ) );
			// A null value returns null. No dialog action is queued for this call.
			Assert.Null( tagEditor.EditValue( null, null, null ) );

			// The folder does not need to exist, because ConvertFilename only compares paths.
			string folder = Path.Combine( Path.GetTempPath(), "tf-tests-browse" );
			LevelFileEditor fileEditor = new LevelFileEditor( folder );
			Assert.Equal( Path.Combine( "fx", "a.xml" ), fileEditor.ConvertFilename( Path.Combine( folder, "fx", "a.xml" ) ) );
			bool warned = false;
			// A path outside the editor's folder raises a message box, closed by this queued
			// action, and yields an empty string.
			Ui.OnDialog( form => form.GetType().Name.Contains( "MessageBox" ), form => { warned = true; form.Close(); } );
			Assert.Equal( "", fileEditor.ConvertFilename( "/elsewhere/a.xml" ) );
			Assert.True( warned );

			Assert.Equal( UITypeEditorEditStyle.None, new EmptyEditor().GetEditStyle( null ) );
			Assert.Equal( UITypeEditorEditStyle.Modal, new EmptyModalEditor().GetEditStyle( null ) );
			// The modal empty editor returns null for any value.
			Assert.Null( new EmptyModalEditor().EditValue( null, null, "value" ) );
		}

		[Fact]
		public void EditTagsForm_RenameRehashesTheTag()
		{
			using ( EditTagsForm form = new EditTagsForm( new List<string> { "a" } ) )
			{
				form.Show();
				ListView list = (ListView)form.Controls.Find( "listViewTags", true )[0];
				// BeginEdit opens the label edit box, which becomes ActiveControl once DoEvents
				// has run. Moving focus to OK ends the edit and commits the new text, and the
				// second DoEvents lets that be processed before the asserts.
				list.Items[0].BeginEdit();
				Application.DoEvents();
				form.ActiveControl.Text = "b";
				form.ActiveControl = form.Controls.Find( "buttonOK", true )[0];
				Application.DoEvents();
				Assert.Equal( new[] { "b" }, form.Tags );
				Assert.Equal( Util.HashString( "b" ).ToString(), list.Items[0].SubItems[1].Text );
			}
		}
	}
}
