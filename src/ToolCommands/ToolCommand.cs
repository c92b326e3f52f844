using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace ToolFramework.ToolCommands
{
    /// <summary>
    /// Base for undoable edits; a document runs these through its command stack, so Do and Undo
    /// must each reverse the other exactly.
    /// </summary>
    public abstract class ToolCommand
    {
        private List<int> m_tags = new List<int>();

        /// <summary>
        /// Run this command - should be idempotent
        /// </summary>
        public abstract void Do();

        /// <summary>
        /// Undo the command
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// Check the command can be run successfully
        /// </summary>
        public virtual bool ValidateDo()
        {
            return true;
        }

        /// <summary>
        /// Check the command can be undone
        /// </summary>
        public virtual bool ValidateUndo()
        {
            return true;
        }

        /// <summary>
        /// Try to merge another command with this one if homologous
        /// </summary>
        /// <returns>True if merge successful, false if they cannot be merged</returns>
        public virtual bool Merge(ToolCommand cmd)
        {
            return false;
        }

        /// <summary>
        /// Merge window in milliseconds; derived commands may widen or narrow it.
        /// </summary>
        public virtual long MergeTime
        {
            get { return 500; }     // Time in milliseconds after a command that it may be merged
        }

        /// <summary>
        /// Tags travel with the command into change notifications so listeners can filter what
        /// changed.
        /// </summary>
        public List<int> Tags
        {
            get { return m_tags; }
        }

        // Description of the command - can be shown on UI, on undo/redo etc
        public abstract string Description
        {
            get;
        }
    }
}
