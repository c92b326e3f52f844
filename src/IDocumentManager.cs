using System;
using System.Windows.Forms;

namespace ToolFramework
{
	/// <summary>
	/// Host a document works with: main form, menu insertion and removal, shared edit menu items,
	/// saving and exports.
	/// </summary>
	public interface IDocumentManager
	{
        IntPtr GetFormHandle(); // used to force control handles to create so that 'this' thread can have access etc. MessagePump for FormHandle
        Form GetMainForm();
		void InsertMenu( ToolStripMenuItem menu );
		void RemoveMenu( ToolStripMenuItem menu );
		ToolStripItem FindMenuItem { get; }
		ToolStripItem CopyMenuItem { get; }
		ToolStripItem CutMenuItem { get; }
		ToolStripItem PasteMenuItem { get; }
		bool SaveDocument( ToolDocument doc );
        void PerformExports(IExporter[] exporters);
	}
}
