/*
 * Comparison for sorting tool commands: commands that implement ICommandSortable come before those
 * that do not, sortable ones are ordered by descending SortIndex, and ties or two unsortable
 * commands compare equal.
 */
using ToolFramework.ToolCommands;

namespace ToolFramework.ToolCommands
{
    public class CommandSort
    {
        public static int SortCommandsPred(ToolCommands.ToolCommand lhs, ToolCommands.ToolCommand rhs)
        {
            ICommandSortable lhsSort = lhs as ICommandSortable;
            ICommandSortable rhsSort = rhs as ICommandSortable;

            // if either is null return the non null item
            if(lhsSort == null && rhsSort == null)
            {
                return 0;
            }
            else if(lhsSort != null && rhsSort == null)
            {
                return -1;       // Not s really going to happen
            }
            else if(lhsSort == null && rhsSort != null)
            {
                return 1;       // Neither really
            }
            else if(lhsSort != null && rhsSort != null)
            {
                // A higher SortIndex sorts first: lhs 5 against rhs 2 returns -1, which places the
                // command with index 5 ahead.
                if (lhsSort.SortIndex < rhsSort.SortIndex)
                {
                    return 1;
                }
                else if (lhsSort.SortIndex > rhsSort.SortIndex)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
