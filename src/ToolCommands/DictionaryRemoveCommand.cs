/*
 * Undoable removal of one key from a dictionary owned by the caller. The value is captured when Do
 * runs, not at construction, and Undo puts it back only if Do removed something.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public class DictionaryRemoveCommand<Key,Value> : ToolCommand
	{
		private Key m_key;
		private Value m_value;
		private bool m_removed;
		private Dictionary<Key,Value> m_dict = null;
		public DictionaryRemoveCommand( Dictionary<Key,Value> dict, Key key)
		{
			this.m_dict = dict;
			this.m_key = key;
			this.m_removed = false;
		}

		public override void Do()
		{
			if (this.m_dict.ContainsKey(m_key))
			{
				this.m_value = m_dict[this.m_key];
				this.m_dict.Remove(m_key);
				// Stays false when the key was absent, which makes both Do and the following Undo
				// do nothing.
				this.m_removed = true;
			}
		}
		public override void Undo()
		{	
			if( this.m_removed )
			{
				this.m_dict.Add( this.m_key, this.m_value );
			}
		}
		public override string Description
		{
			get { return "Remove From Dictionary"; }
		}
	}
}
