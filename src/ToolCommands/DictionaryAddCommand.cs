/*
 * Undoable command that adds one key/value pair to a dictionary owned by the caller and removes
 * that key on Undo.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public class DictionaryAddCommand<Key,Value> : ToolCommand
	{
		private Key m_key;
		private Value m_value;
		private Dictionary<Key,Value> m_dict = null;
		public DictionaryAddCommand( Dictionary<Key,Value> dict, Key key, Value value )
		{
			this.m_dict = dict;
			this.m_key = key;
			this.m_value = value;
		}

		public override void Do()
		{
			// Dictionary.Add throws when the key is already present, so running Do twice without
			// an Undo in between fails.
			this.m_dict.Add( this.m_key, this.m_value );
		}
		public override void Undo()
		{	
			this.m_dict.Remove( this.m_key );
		}
		public override string Description
		{
			get { return "Add To Dictionary"; }
		}
	}
}
