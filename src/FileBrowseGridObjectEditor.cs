/*
 * Lets a property grid pick a file through a modal open-file dialog that starts in a stored base
 * directory. The choice is stored as a path relative to that directory, and cancelling keeps the
 * old value.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;

namespace ToolFramework
{
	public abstract class FileBrowseGridObjectEditor : UITypeEditor
	{
		string m_initialDirectory;

		public FileBrowseGridObjectEditor(string initialDirectory)
		{
			// Stored as an absolute path so it can be compared with the absolute file names the
			// dialog returns.
			m_initialDirectory = Path.GetFullPath(initialDirectory);
		}


		public FileBrowseGridObjectEditor()
		{
		}	

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			// Makes the dialog restore the process's current directory after it closes.
			dlg.RestoreDirectory = true;
			dlg.InitialDirectory = m_initialDirectory;

			
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The chosen name goes through the overridable ConvertFilename, so subclasses can
				// change what is stored.
				return ConvertFilename(dlg.FileName);
			}

			return value;
		}

		/// <summary>
		/// Converts the chosen file into a path relative to the initial directory.
		/// </summary>
		public virtual string ConvertFilename(string filename)
		{
			if (ToolUtil.CanMakeRelativePath(m_initialDirectory, filename) == false)
			{
				MessageBox.Show(string.Format("Illegal path: '{0}' cannot be made relative to '{1}'", 
					filename, m_initialDirectory));
				// An empty string is returned instead of the old value, so an unconvertible choice
				// clears the property.
				return "";
			}

			return ToolUtil.MakeRelativePath(m_initialDirectory, filename);
		}

		/// <summary>
		/// Gets or sets the initial directory for the file path folder/subfolder.
		/// </summary>
		public string InitialDirectory
		{
			get { return m_initialDirectory; }
			set	{ m_initialDirectory = Path.GetFullPath(value);	}
		}
	}
}
