using System;
using System.Collections.Generic;

namespace ToolFramework.ToolCommands
{
	/// <summary>
	/// Class used to insert a value into a list.
	/// </summary>
	public class ListInsertCommand<T> : ListOrderCommand<T>
	{
		public ListInsertCommand(List<T> objList) : base (objList)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="obj">Object to insert.</param>
		/// <param name="objList">List object is to be inserted into.</param>
		/// <param name="newIndex">Index in list to insert object.</param>
		public ListInsertCommand(T obj, List<T> objList, int newIndex) : base (objList)
		{
			AddObject(obj, newIndex);
		}

		/// <summary>
		/// Constructor..
		/// </summary>
		/// <param name="obj">Object to insert.</param>
		/// <param name="objList">List object is to be inserted into.</param>
		public ListInsertCommand(T obj, List<T> objList) : base(objList)
		{
			// The index is the count at the time the command is built, so Do appends to the end as
			// the list then stands.
			AddObject(obj, objList.Count);
		}

		// No removal, just insert.
		public void AddObject(T obj)
		{
			AddObject(obj, List.Count);
		}
	}
}
