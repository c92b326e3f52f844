/*
 * Exposes a read-only integer SortIndex that implementers supply as an ordering key.
 */
using ToolFramework.ToolCommands;

namespace ToolFramework.ToolCommands
{
	public interface ICommandSortable
	{
		int SortIndex { get; }
	}
}
