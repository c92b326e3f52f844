/*
 * Property-grid editor that edits a list of strings in a modal EditTagsForm. It returns the form's
 * Tags on OK and the original list otherwise.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.Generic;
using ToolFramework.Forms;

namespace ToolFramework
{
	public class TagSet_Editor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null value opens no dialog and stays null.
			if (value == null)
				return null;
			using (EditTagsForm form = new EditTagsForm((List<string>)value))
				if (form.ShowDialog() == DialogResult.OK)
					return form.Tags;
			return value;
		}
	}
}
