/*
 * Composite "List Move" command that records moves of objects between or within lists. Each call
 * reuses the first existing child command for the affected list, or adds a new one. A move between
 * two lists becomes a removal from one and an insertion into the other, and a move within a single
 * list becomes a reorder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public class MultiListOrderCommand : MultiCommand
	{
		public MultiListOrderCommand() : base( "List Move" ) {}

		protected void AddObject<T>( T obj, List<T> fromList, List<T> toList, int toIndex )
		{
			ListOrderCommand<T> removeCmd = null;
			ListOrderCommand<T> insertCmd = null;
			ListOrderCommand<T> moveCmd = null;
			// Int32.MaxValue and Int32.MinValue skip this adjustment and are passed on as given.
			if( toIndex != Int32.MaxValue && toIndex != Int32.MinValue )
			{
				if( toList == fromList )
				{
					// Within one list, moving to the current index does nothing. Moving later is
					// lowered by one because removing the object shifts later items up. Example:
					// moving from index 2 to index 5 records index 4.
					int fromIndex = fromList.IndexOf( obj );
					if( toIndex == fromIndex )
						return;
					else if( toIndex > fromIndex ) // account for fact index will be skipped over in toList
						toIndex--;
				}
			}

			// Any ListOrderCommand<T> whose List is the same instance qualifies, including the
			// remove and insert kinds, which are assigned to ListOrderCommand<T> variables. Only
			// the first match per role is kept.
			foreach( ToolCommand cmd in Commands )
			{
				ListOrderCommand<T> order = cmd as ListOrderCommand<T>;
				if( order != null )
				{
					if( fromList != toList ) // find commands belonging to each of two lists
					{
						if( removeCmd == null && order.List == fromList )
							removeCmd = order;
						if( insertCmd == null && order.List == toList )
							insertCmd = order;
					}
					else // find order cmd belonging to list
					{
						if( moveCmd == null && order.List == toList )
							moveCmd = order;
					}
				}
			}

			if( fromList != toList ) // remove & insert
			{
				if( removeCmd == null )
				{
					removeCmd = new ListRemoveCommand<T>( fromList );
					this.AddCommand( removeCmd );
				}
				removeCmd.AddObject( obj, -1 );

				if( insertCmd == null )
				{
					insertCmd = new ListInsertCommand<T>( toList );
					this.AddCommand( insertCmd );
				}
				insertCmd.AddObject( obj, toIndex );
			}
			else // change order
			{
				if( moveCmd == null )
				{
					moveCmd = new ListOrderCommand<T>( toList );
					this.AddCommand( moveCmd );
				}
				moveCmd.AddObject( obj, toIndex );
			}
		}
	}
}
