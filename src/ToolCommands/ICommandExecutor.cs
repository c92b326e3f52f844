/*
 * Contract for a component that accepts a ToolCommand through Do.
 */
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public interface ICommandExecutor
	{
		void Do( ToolCommand cmd );
	}
}
