using System.Collections;
using System.Collections.Generic;
using ToolFramework.Tools;

namespace ToolFramework.ToolCommands
{
  /// <summary>
  /// A command composed of child commands. The child commands can execute in a specific order.
  /// </summary>
  public class MultiCommand : ToolCommand
  {
    // Controls the execution order of the child commands.
    public enum eExecutePolicy
    {
      /// <summary>
      /// InOrder undoes the children in the same order they were done.
      /// </summary>
      InOrder = 0,
      InReverse = 1,

      // Default a reverse undo operation. That way the operations undo in the reverse that
      // they were applied to the undo stack.
      Default = InReverse
    };

    private List<ToolCommand> m_cmds;
    private string m_description;
    private eExecutePolicy m_executePolicy = eExecutePolicy.Default;

    public MultiCommand(string description)
    {
      m_cmds = new List<ToolCommand>();
      m_description = description;
    }

    public void AddCommand(ToolCommand cmd)
    {
      // The same command instance is kept only once, so it is never done or undone twice in one
      // group.
      if (!m_cmds.Contains(cmd))
      {
        m_cmds.Add(cmd);
        // Copies the child's tags at add time; tags added to the child later do not reach this
        // group.
        Tags.AddRange(cmd.Tags);
      }
    }

    public bool HasCommandType(System.Type cmdType)
    { 
      foreach(ToolCommand cmd in Commands)
      {
        // Compares exact types, so subclasses of cmdType do not count.
        if( cmd.GetType() == cmdType )
          return true;
      }

      return false;
    }

    /// <summary>
    /// Commit the commands to the tool (in the appropriate order).
    /// </summary>
    public override void Do()
    {
      // Do always runs in insertion order; the policy affects only undo and undo validation.
      foreach (ToolCommand cmd in DoOrder)
      {
        cmd.Do();
      }
    }

    /// <summary>
    /// Check to see that all of the child commands are valid.
    /// </summary>
    /// <returns>False if any of the child commands is not valid.</returns>
    public override bool ValidateDo()
    {
      // Validation stops at the first child that fails; nothing is executed here.
      foreach (ToolCommand cmd in DoOrder)
      {
        if (!cmd.ValidateDo())
          return false;
      }

      return true;
    }

    /// <summary>
    /// Remove the commands from the tool (in the appropriate order).
    /// </summary>
    public override void Undo()
    {
      foreach (ToolCommand cmd in UndoOrder)
      {
        cmd.Undo();
      }
    }

    /// <summary>
    /// Check to see that all of the child commands are valid for undoing.
    /// </summary>
    /// <returns>False if any of the child commands is not valid for undo.</returns>
    public override bool ValidateUndo()
    {
      foreach (ToolCommand cmd in UndoOrder)
      {
        if (!cmd.ValidateUndo())
          return false;
      }

      return true;
    }

    public List<ToolCommand> Commands
    {
      get { return m_cmds; }
    }

    /// <summary>
    /// The execution policy when executing the child commands.
    /// </summary>
    public eExecutePolicy ExecutePolicy
    {
      set { m_executePolicy = value; }
      get { return m_executePolicy; }
    }

    /// <summary>
    /// Returns the number of child commands.
    /// </summary>
    public int CommandCount
    {
      get { return m_cmds.Count; }
    }

    /// <summary>
    /// Get the description of this command.
    /// </summary>
    public override string Description
    {
      get { return m_description; }
    }

    /// <summary>
    /// Get an enumerator with respect to the sequencing order when doing.
    /// </summary>
    private IEnumerable<ToolCommand> DoOrder
    {
      get
      {
        return m_cmds;
      }
    }

    /// <summary>
    /// Get an enumeratore with respect to the sequencing order when undoing.
    /// </summary>
    private IEnumerable<ToolCommand> UndoOrder
    {
      get
      {
        // Default is InReverse, so a group of A,B,C undoes C,B,A, mirroring the do order.
        if( m_executePolicy == eExecutePolicy.InReverse )
        {
          for( int i = m_cmds.Count - 1; i >= 0; i-- )
          {
            yield return m_cmds[i];
          }
        }
        else
        {
          for( int i = 0; i < m_cmds.Count; i++ )
          {
            yield return m_cmds[i];
          }
        }
      }
    }
  }
}
