/*
 * Undoable replacement of the value under an existing key, with Undo restoring the value read in
 * the constructor.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public class DictionarySetCommand<Key,Value> : ToolCommand
	{
		protected Key m_key;
		protected Value m_newValue;
		protected Value m_oldValue;
		protected Dictionary<Key,Value> m_dict = null;
		public DictionarySetCommand( Dictionary<Key,Value> dict, Key key, Value newValue )
		{
			this.m_dict = dict;
			this.m_key = key;
			this.m_newValue = newValue;
			// Read once here. The indexer throws KeyNotFoundException for an absent key, so this
			// command cannot create new entries.
			this.m_oldValue = dict[this.m_key];
		}

		public override void Do()
		{
			this.m_dict[m_key] = this.m_newValue;
		}
		public override void Undo()
		{
			this.m_dict[m_key] = this.m_oldValue;
		}
		public override string Description
		{
			get { return "Set Dictionary Value"; }
		}
	}
}
