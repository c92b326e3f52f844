using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace ToolFramework.Tests
{
	/// <summary>
	/// What a property grid hands a converter or editor: the selected object (or objects), the
	/// property, and the editor service that shows drop-downs and dialogs.
	/// </summary>
	class GridContext : ITypeDescriptorContext, IWindowsFormsEditorService
	{
		public GridContext( object instance, string property )
		{
			Instance = instance;
			object[] several = instance as object[];
			PropertyDescriptor = TypeDescriptor.GetProperties( several != null ? several[0] : instance )[property];
		}
		public object Instance { get; private set; }
		public PropertyDescriptor PropertyDescriptor { get; private set; }
		public IContainer Container { get { return null; } }
		public object GetService( Type serviceType ) { return serviceType == typeof( IWindowsFormsEditorService ) ? this : null; }
		public bool OnComponentChanging() { return true; }
		public void OnComponentChanged() {}

		public Action<Control> OnDropDown;
		public void DropDownControl( Control control ) { if ( OnDropDown != null ) OnDropDown( control ); }
		public void CloseDropDown() {}
		public DialogResult ShowDialog( Form dialog ) { return dialog.ShowDialog(); }
	}

	public class PropertyGridTests
	{
		public class Tagged
		{
			[TypeConverter( typeof( StringListConverter ) )]
			public List<string> Tags { get; set; } = new List<string>();
		}

		[Fact]
		public void StringListConverter_MultiSelectionEditReturnsTheListItAssigned()
		{
			Tagged a = new Tagged(), b = new Tagged();
			GridContext context = new GridContext( new object[] { a, b }, "Tags" );
			object result = new StringListConverter().ConvertFrom( context, null, " x, ,y " );
			Assert.Equal( new[] { "x", "y" }, (List<string>)result );
			Assert.Same( result, a.Tags );
			Assert.Same( result, b.Tags );
		}
	}
}
