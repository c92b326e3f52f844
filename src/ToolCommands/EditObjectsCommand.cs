/*
 * An undoable command that sets named properties on objects through reflection. Each AddEdit
 * records the object, the property, the new value and the value read at that moment. Undo
 * therefore restores what the property held when the edit was added, not when Do ran.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ToolFramework.ToolCommands
{
	public class EditObjectsCommand	:	ToolCommand
	{
		private struct InternalEditParameter
		{
			public object			editObject;
			public PropertyInfo		property;
			public object			newValue;
			public object			oldValue;
		};
		private List<InternalEditParameter>	m_edits;
		private string						m_description = null;

		public EditObjectsCommand( object editObject, string propName, object value )
		{
			m_edits = new List<InternalEditParameter>();
			AddEdit( editObject, propName, value );
		}

		public EditObjectsCommand()
		{
			m_edits = new List<InternalEditParameter>();
		}

		public void AddEdit( object editObject, string propName, object newValue )
		{
			InternalEditParameter	edit = new InternalEditParameter();
			edit.editObject = editObject;
			// The edit is skipped silently if the property is missing, if newValue's runtime type
			// is not exactly the property type (so an int for a long property is rejected), or if
			// the current value has a different runtime type. newValue must not be null, since its
			// type is read.
			edit.property = editObject.GetType().GetProperty( propName );
			if ( edit.property == null )
				return;
			edit.newValue = newValue;
			if ( edit.property.PropertyType != edit.newValue.GetType() )
				return;
			edit.oldValue = edit.property.GetValue( editObject, null );
			if ( edit.oldValue != null && edit.oldValue.GetType() != edit.newValue.GetType() )
				return;
			m_edits.Add( edit );
		}

		public string CustomDescription
		{
			set
			{
				m_description = value;
			}
			get
			{
				return m_description;
			}
		}

		public override String Description	
		{
			get
			{
				// A CustomDescription, when set, overrides the count-based text.
				if ( m_description != null )
				{
					return m_description;
				}
				else if ( m_edits.Count == 0 )
				{
					return "Edit Zero Properties";
				}
				else if ( m_edits.Count == 1 )
				{
					return "Edit " + m_edits[0].property.Name;
				}
				else
				{
					return "Edit Properties";
				}
			}
		}

		public override void	Do()
		{
			foreach ( InternalEditParameter edit in m_edits )
			{
				edit.property.SetValue( edit.editObject, edit.newValue, null );
			}
		}

		public override void	Undo()
		{
			// Restores in the same order as Do, not reversed, so if one property was added twice,
			// the last entry's old value is what remains.
			foreach ( InternalEditParameter edit in m_edits )
			{
				edit.property.SetValue( edit.editObject, edit.oldValue, null );
			}
		}

		public int EditCount
		{
			get
			{
				return m_edits.Count;
			}
		}
	};
}
