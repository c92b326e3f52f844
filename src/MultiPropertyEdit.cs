/*
 * Collects commands without running them, then submits them to a document as a single undoable
 * step.
 */
using System.Collections.Generic;
using ToolFramework.ToolCommands;

namespace ToolFramework
{
    public class MultiPropertyEdit : ICommandExecutor
    {
        private List<ToolCommand> m_cmds = new List<ToolCommand>();

        public void Do(ToolCommand cmd)
        {
            m_cmds.Add(cmd);
        }

        public void PerformEdits(ToolDocument doc, string description)
        {
            // One command is submitted as is, several are wrapped in a MultiCommand under the
            // description, and none submits nothing; the list is emptied in every case.
            if (m_cmds.Count == 1)
                doc.Do(m_cmds[0]);
            else if (m_cmds.Count > 1)
            {
                MultiCommand cmd = new MultiCommand(description);
                foreach (ToolCommand c in m_cmds)
                {
                    cmd.AddCommand(c);
                }
                doc.Do(cmd);
            }

            // blow away commands
            m_cmds.Clear();
        }
    }
}
