/*
 * Composite removal that groups objects by list: each list instance gets a single
 * ListRemoveCommand<T>, created for its first object and extended for later ones. The base is
 * given a null description.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ToolFramework.ToolCommands
{
	public sealed class MultiListRemoveCommand : MultiCommand
	{
		public MultiListRemoveCommand() : base( null ) {}

		// combine objects to be removed from one list into a ListRemoveCommand
		public void AddGenericNode<T>( T obj, List<T> objList )
		{
			if( !AddNode<T>( obj, objList ) )
				this.AddCommand( new ListRemoveCommand<T>( obj, objList ) );
		}

		/// <summary>
		/// Returns true when an existing child took the object. Lists are matched by reference, and
		/// commands only by exact ListRemoveCommand&lt;T&gt; with the same T.
		/// </summary>
		private bool AddNode<T>( T obj, List<T> objList )
		{
			foreach( ToolCommand cmd in Commands )
			{
				ListRemoveCommand<T> lrc = cmd as ListRemoveCommand<T>;
				if( lrc != null && lrc.List == objList )
				{
					lrc.AddObject( obj );
					return true;
				}
			}
			return false;
		}
	}
}
