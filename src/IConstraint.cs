/*
 * Contract for a rule that takes a value of T and returns it with the constraint applied.
 */
using Microsoft.DirectX;
using System.Windows.Forms;

namespace ToolFramework
{
	public interface IConstraint<T>
	{
		T ImposeConstraint( T obj );
	}

}
