/*
 * Undoable command that sets one or more reflected properties on a single object, recording each
 * old value when the edit is added. Do and Undo walk the edit list in order, setting the new or
 * old value and calling the OnSetValue hook after each. When CanMerge is set, a later command on
 * the same object folds into this one, so a run of edits undoes as one step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ToolFramework.ToolCommands
{
    public class EditObjectCommand : ToolCommand
    {
        object m_object;

        string m_customDescription = null;

        struct InternalEditParameter
        {
            public PropertyInfo property;
            public object newValue, oldValue;
        }

        List<InternalEditParameter> m_edits;

        bool m_canMerge;

        public EditObjectCommand(object obj, string propName, object value)
        {
            m_canMerge = false;
            m_object = obj;
            m_edits = new List<InternalEditParameter>();
            AddEdit(propName, value);
        }

        public EditObjectCommand(object obj)
        {
            m_canMerge = false;
            m_object = obj;
            m_edits = new List<InternalEditParameter>();            
        }

        /// <summary>
        /// Resolves the public property by name on the object's runtime type; an unknown name is
        /// ignored without error.
        /// </summary>
        public void AddEdit(string propName, object newValue)
        {
            InternalEditParameter edit;

            edit.property = m_object.GetType().GetProperty(propName);

            if (edit.property == null) return;
            
            edit.newValue = newValue;
            // The value must be an instance of the property type, and null is accepted only for
            // reference-type properties; any other mismatch drops the edit silently.
            if (!edit.property.PropertyType.IsInstanceOfType(edit.newValue))
            {
                if (edit.property.PropertyType.IsValueType || edit.newValue != null)
                {
                    return;
                }
            }
            // The old value is read now rather than at Do, so the command must be built before the
            // object is changed.
            edit.oldValue = edit.property.GetValue(m_object, null);
            m_edits.Add(edit);

        }

        public bool CanMerge
        {
            set { m_canMerge = value; }
            get { return m_canMerge; }
        }

        public string CustomDescription
        {
            set { m_customDescription = value; }
            get { return m_customDescription; }
        }

        public override void Do()
        {
            foreach (InternalEditParameter edit in m_edits)
            {
                edit.property.SetValue(m_object, edit.newValue, null);
                // Subclasses react through OnSetValue after each property is set; Undo calls it
                // with the two values swapped.
                OnSetValue(m_object, edit.newValue, edit.oldValue);
            }
        }

        public override void Undo()
        {
            // Restores in the same order as Do, not in reverse.
            foreach (InternalEditParameter edit in m_edits)
            {
                edit.property.SetValue(m_object, edit.oldValue, null);
                OnSetValue(m_object, edit.oldValue, edit.newValue);
            }
        }

        public virtual void OnSetValue(object obj, object newValue, object oldValue) { }

        /// <summary>
        /// Merges only when this command's CanMerge is set and cmd edits the same object reference.
        /// A property already edited keeps its first old value and takes the new value, so X 1 to 2
        /// merged with X 2 to 5 becomes X 1 to 5; other properties are appended.
        /// </summary>
        public override bool Merge(ToolCommand cmd)
        {
            if (CanMerge)
            {
                if (cmd is EditObjectCommand)
                {
                    EditObjectCommand command = cmd as EditObjectCommand;

                    if (command.m_object == m_object)
                    {
                        // do operation
                        foreach (InternalEditParameter iep in command.m_edits)
                        {
                            // check if we have already edited this property and update
                            int i;
                            for (i = 0; i < m_edits.Count; ++i)
                            {
                                if (iep.property.Name == m_edits[i].property.Name)
                                {
                                    InternalEditParameter edit;
                                    edit.newValue = iep.newValue;
                                    edit.oldValue = m_edits[i].oldValue;
                                    edit.property = m_edits[i].property;
                                    m_edits[i] = edit;
                                    break;
                                }
                            }

                            // if its a new property being changed, add it
                            if (i >= m_edits.Count)
                            {
                                m_edits.Add(iep);
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        public override string Description
        {
            get 
            { 
                // A custom description overrides the generated one, which names the property only
                // when there is exactly one edit.
                if (m_customDescription != null) return m_customDescription;
                else if (m_edits.Count == 0) return "Edit Zero Properties";
                else if (m_edits.Count == 1) return "Edit " + m_edits[0].property.Name;
                else return "Edit Properties";
            }
        }

        public int EditCount
        {
            get { return m_edits.Count; }
        }
    }

} // end ToolFramework.ToolCommands namespace
