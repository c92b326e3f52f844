using System;
using System.Collections.Generic;
using System.Diagnostics;
using ToolFramework.ToolCommands;

namespace ToolFramework
{
    /// <summary>
    /// Undo/redo history. Entries below m_currentCmd are done, and those at and above it can be
    /// redone. m_savedAtCmd is the index of the last save, or -1 when that state can no longer be
    /// reached.
    /// </summary>
    public class ToolCommandStack : ICommandExecutor
    {
        // Delegates Etc //
        public enum eState
        {
            None,
            Doing,
            Undoing,
            Redoing
        }

        public delegate void OnCommandStackChanged(ToolCommand cmd);
        public event OnCommandStackChanged commandStackChangedEvent;

        /// <summary>
        /// A handler returning false cancels the step; the state is restored and the stack is left
        /// untouched.
        /// </summary>
        public delegate bool OnCommandStackChanging(ToolCommand cmd, eState state);
        public event OnCommandStackChanging commandStackChangingEvent;

        private List<ToolCommand> m_cmds;

        private int m_currentCmd;
        private int m_savedAtCmd;

        private int m_maxCmds;
        private Stopwatch m_mergeTimer;
        private Stopwatch m_cmdTimer;
        private long m_mergeTime;

        private eState m_state = eState.None;

        private bool m_isLocked;

        private bool m_hasChanges = false;

        public ToolCommandStack()
        {            
            m_cmds = new List<ToolCommand>();
            m_mergeTimer = new Stopwatch();
            m_cmdTimer = new Stopwatch();
            m_currentCmd = 0;
            m_savedAtCmd = 0;

            m_mergeTime = 0;

            // Beyond this count the oldest command is dropped.
            m_maxCmds = 30;
            m_isLocked = false;
        }

        /// <summary>
        /// Execute a command, and add it to the stack
        /// </summary>
        /// <param name="cmd"></param>
        public void Do(ToolCommand cmd)
        {
            // can we do it
            if (CanDo && cmd.ValidateDo())
            {
                // Once the handlers agree, any redo entries are discarded. A save point among them
                // can never be reached again, so the marker becomes -1 and HasChanges stays true
                // until the next save.
                if (NotifyChanging(cmd, eState.Doing))
                {
                    // remove all cmds above
                    m_cmds.RemoveRange(m_currentCmd, m_cmds.Count - m_currentCmd);

                    // check if we are saved now
                    if (m_savedAtCmd > m_currentCmd)
                    {
                        m_savedAtCmd = -1;
                    }

                    // see if we can merge existing cmd
                    if (m_currentCmd > 0
                        && m_mergeTimer.ElapsedMilliseconds < m_mergeTime
                        && m_cmds[m_currentCmd - 1].Merge(cmd))
                    {
                        // merged do not change cmd count
                        --m_currentCmd;
                    }
                    else
                    {
                        // add cmd to stack
                        m_cmds.Add(cmd);
                    }

                    // do cmd
                    m_cmdTimer.Reset();
                    m_cmdTimer.Start();

                    // After a merge m_currentCmd was stepped back, so this runs the previous
                    // command again with the edits folded into it; otherwise it runs the command
                    // just added.
                    m_cmds[m_currentCmd].Do();
                    // The window for merging the next command comes from the command just done,
                    // and it replaces any value set through MergeTime. A merged command supplies
                    // its own value here too.
                    m_mergeTime = m_cmds[m_currentCmd].MergeTime;

                    ++m_currentCmd;

                    LogFile.Print(String.Format("ToolCommand.Do -- {0} took {1} ms.", m_cmds[m_currentCmd - 1].Description,
                        m_cmdTimer.ElapsedMilliseconds));

                    // The merge window is timed from the end of this Do, so the time the command
                    // took does not count against it.
                    m_mergeTimer.Reset();
                    m_mergeTimer.Start();

                    // trim stack
                    if (m_cmds.Count > m_maxCmds)
                    {
                        // Dropping the oldest entry shifts every index down by one. For example,
                        // 31 entries with the save at 5 become 30 entries with the save at 4; a
                        // save marker at 0 or -1 cannot shift and becomes -1.
                        m_cmds.RemoveAt(0);
                        --m_currentCmd;
                        if (m_savedAtCmd > 0) --m_savedAtCmd;
                        else m_savedAtCmd = -1;
                    }

                    // Notifies with the command that was passed in, even when it was merged into
                    // the previous entry.
                    NotifyChanged(cmd);
                }
            }
        }

        /// <summary>
        /// Undo the last command
        /// </summary>
        public void Undo()
        {
            // can we undo
            if (CanUndo
                && m_cmds[m_currentCmd - 1].ValidateUndo() )
            {
                // The index is stepped back before undoing, so afterwards m_cmds[m_currentCmd] is
                // the first command that can be redone.
                if (NotifyChanging(m_cmds[m_currentCmd - 1], eState.Undoing))
                {
                    // undo
                    --m_currentCmd;

                    m_cmdTimer.Reset();
                    m_cmdTimer.Start();

                    m_cmds[m_currentCmd].Undo();

                    LogFile.Print(String.Format("ToolCommand.Undo -- {0} took {1} ms", m_cmds[m_currentCmd].Description,
                        m_cmdTimer.ElapsedMilliseconds));

                    NotifyChanged(m_cmds[m_currentCmd]);
                }
            }
        }

        /// <summary>
        /// Redo the last undone command
        /// </summary>
        public void Redo()
        {
            // can we redo
            if (CanRedo
                && m_cmds[m_currentCmd].ValidateDo() )
            {
                if (NotifyChanging(m_cmds[m_currentCmd], eState.Redoing))
                {
                    // redo
                    m_cmdTimer.Reset();
                    m_cmdTimer.Start();

                    m_cmds[m_currentCmd].Do();

                    ++m_currentCmd;
                    LogFile.Print(String.Format("ToolCommand.Redo -- {0} took {1} ms", m_cmds[m_currentCmd - 1].Description,
                        m_cmdTimer.ElapsedMilliseconds));

                    NotifyChanged(m_cmds[m_currentCmd - 1]);
                }
            }
        }

        /// <summary>
        /// UnSet 'dirty' flag
        /// </summary>
        public void SaveChanges()
        {
            // Marks the current position as saved. Undoing or redoing away from it makes
            // HasChanges true again, and returning to it makes HasChanges false, unless the flag
            // was set explicitly.
            m_savedAtCmd = m_currentCmd;
            m_hasChanges = false;
        }

        /// <summary>
        /// Clear the stack, and cant be undone.
        /// </summary>
        public void Clear()
        {
            // A locked stack is left as it is. Otherwise the history is gone and the present state
            // counts as saved.
            if (!m_isLocked)
            {
                m_cmds.Clear();
                m_savedAtCmd = m_currentCmd = 0;
                NotifyChanged(null);
            }
        }

        /// <summary>
        /// Fire the commandStackChangedEvent
        /// </summary>
        private void NotifyChanged(ToolCommand cmd)
        {
            // Every notification ends the executing state, so IsExecuting is true only between the
            // changing and the changed events.
            m_state = eState.None;
            if (commandStackChangedEvent != null)
            {
                commandStackChangedEvent(cmd);
            }
        }

        /// <summary>
        /// Fire the commandStackChangingEvent
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="state"></param>
        /// <returns>Return true if it is ok to continue, or false to cancel</returns>
        private bool NotifyChanging(ToolCommand cmd, eState state)
        {
            eState prevState = m_state;
            m_state = state;
            if (commandStackChangingEvent != null)
            {
                if (!commandStackChangingEvent(cmd, state))
                {
                    m_state = prevState;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Check whether a command can be done
        /// </summary>
        public bool CanDo
        {
            get { return !m_isLocked; }
        }

        /// <summary>
        /// Check whether there is a command to redo
        /// </summary>
        public bool CanRedo
        {
            get { return ((m_currentCmd < m_cmds.Count) && !IsLocked); }
        }

        /// <summary>
        /// Check whether there is a command to undo
        /// </summary>
        public bool CanUndo
        {
            get { return ((m_currentCmd > 0) && !IsLocked); }
        }

        public bool HasChanges
        {
            // True when away from the save point or when flagged through the setter; only
            // SaveChanges clears the flag.
            get { return (m_currentCmd != m_savedAtCmd || m_hasChanges); }
            set { m_hasChanges = value; }
        }

        /// <summary>
        /// Get/Set the maximum number of ToolCommands on the stack at a time
        /// </summary>
        public int MaxCmds
        {
            get { return m_maxCmds; }
            // Lowering this does not trim at once; each later Do removes at most one old entry.
            set { m_maxCmds = value; }
        }
 
        /// <summary>
        /// Check whether one of the commands is currently executing (doing, undoing, or redoing)
        /// </summary>
        public bool IsExecuting
        {
            get
            {
                return (m_state == eState.Doing
                     || m_state == eState.Undoing
                     || m_state == eState.Redoing);
            }
        }

        /// <summary>
        /// Get/Set the 'lock' state of the stack.
        /// If locked, cannot add (Do) commands, or undo/redo them.
        /// </summary>
        public bool IsLocked
        {
            get { return m_isLocked; }
            set { m_isLocked = value; }
        }

        /// <summary>
        /// Get the current execution state of the stack
        /// </summary>
        public eState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Get/Set the time in milliseconds at which it will no longer attempt to merge commands
        /// </summary>
        public long MergeTime
        {
            get { return m_mergeTime; }
            set { m_mergeTime = value; }
        }

        /// <summary>
        /// Get a string description of the command that can be redone
        /// </summary>
        public string RedoDescription
        {
            get 
            { 
                if (CanRedo)
                    return "Redo " + m_cmds[m_currentCmd].Description;
                else
                    return "Redo";
            }
        }

        /// <summary>
        /// Get a string description of the command that will be undone
        /// </summary>
        public string UndoDescription
        {
            get
            {
                if (CanUndo)
                    return "Undo " + m_cmds[m_currentCmd - 1].Description;
                else
                    return "Undo";
            }
        }
    }
}
