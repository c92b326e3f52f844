/*
 * A command whose Do and Undo do nothing and which carries only the given tags; a null array adds
 * no tags.
 */
using System;
using System.Collections.Generic;

namespace ToolFramework.ToolCommands
{
	public class VoidCommand	:	ToolCommand
	{
		public VoidCommand( int[] tags )
		{
			if ( tags != null )
			{
				Tags.AddRange( tags );
			}
		}

		public override void	Do()				{}

		public override void	Undo()				{}

		public override String	Description	
		{
			get
			{
				return "Nothing";
			}
		}
	};
}
