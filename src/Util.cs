using System.Text;

namespace Core.Sys.Utils
{
	public class Util
	{
		/// <summary>
		/// 32-bit FNV-1a hash of the string's UTF-8 bytes, the form in which names are handed to
		/// the engine (see AnimQuery.GetAnimFrameRate).
		/// </summary>
		public static uint HashString( string str )
		{
			uint hash = 2166136261;
			foreach ( byte b in Encoding.UTF8.GetBytes( str ) )
			{
				hash ^= b;
				hash *= 16777619;
			}
			return hash;
		}
	}
}
