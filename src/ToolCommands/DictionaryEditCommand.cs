/*
 * Undoable command that renames a key in a dictionary owned by the caller, moving its value to the
 * new key on Do and back to the old key on Undo.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public class DictionaryEditCommand<Key,Value> : ToolCommand
	{
		private Key m_oldKey;
		private Key m_newKey;
		private Dictionary<Key,Value> m_dict = null;
		public DictionaryEditCommand( Dictionary<Key,Value> dict, Key oldKey, Key newKey )
		{
			this.m_dict = dict;
			this.m_oldKey = oldKey;
			this.m_newKey = newKey;
		}

		public override void Do()
		{
			// The new entry is added before the old one is removed. If newKey already exists, Add
			// throws before anything changes. If oldKey is missing, the indexer throws.
			this.m_dict.Add(m_newKey,m_dict[m_oldKey]);
			this.m_dict.Remove(m_oldKey);
		}
		public override void Undo()
		{
			this.m_dict.Add(m_oldKey, m_dict[m_newKey]);
			this.m_dict.Remove(m_newKey);
		}
		public override string Description
		{
			get { return "Edit Dictionary Key"; }
		}
	}
}
