/*
 * Undoable removal of list items: each item is recorded with new index -1, so the base Do takes it
 * out without reinserting it.
 */
using System.Collections.Generic;

namespace ToolFramework.ToolCommands
{
	public class ListRemoveCommand<T> : ListOrderCommand<T>
	{
		public ListRemoveCommand(List<T> objList) : base (objList)
		{
		}

		public ListRemoveCommand(T obj, List<T> objList) : base (objList)
		{
			AddObject(obj);
		}

		public void AddObject(T obj)
		{
			AddObject(obj, -1);
		}
	}
}
