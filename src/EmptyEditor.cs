using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace ToolFramework
{
	/// <summary>
	/// Simple editor that does nothing.  
	/// Simply exists as a placeholder that indicates the property is there.
	/// </summary>
	public class EmptyEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}

	/// <summary>
	/// Shows the modal button but always returns null from editing.
	/// </summary>
	public class EmptyModalEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return null;
		}
	}
}
