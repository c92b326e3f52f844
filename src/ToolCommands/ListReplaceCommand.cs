/*
 * Undoable replacement: the old object is recorded for removal and the new one for insertion at
 * the old object's index.
 */
using System;


namespace ToolFramework.ToolCommands
{
	public class ListReplaceCommand<T> : ListOrderCommand<T>
	{
		public ListReplaceCommand(System.Collections.Generic.List<T> objList)
			: base(objList)
		{
		}

		public ListReplaceCommand(T oldObj, T newObj, System.Collections.Generic.List<T> objList)
			: base(objList)
		{
			AddObjects(oldObj, newObj);
		}

		public void AddObjects(T oldObj, T newObj)
		{
			AddObject(oldObj, -1);
			// The index is read now, before Do runs.
			AddObject(newObj, List.IndexOf(oldObj));
		}
	}
}
