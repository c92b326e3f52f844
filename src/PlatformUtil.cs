using System.Collections.Generic;

namespace Sys.Utils
{
	/// <summary>
	/// Game platforms a document exports to. A platform's bit in an export mask is
	/// 1 &lt;&lt; (int)platform, so the default mask 3 holds both.
	/// </summary>
	public enum Platform
	{
		PC = 0,
		Mobile = 1
	}

	public class PlatformUtil
	{
		/// <summary>
		/// Returns, in enum order, each platform whose bit is set in the mask.
		/// </summary>
		public static List<Platform> GetExportPlatforms( int mask )
		{
			List<Platform> platforms = new List<Platform>();
			foreach ( Platform platform in System.Enum.GetValues( typeof( Platform ) ) )
			{
				if ( ( mask & ( 1 << (int)platform ) ) != 0 )
				{
					platforms.Add( platform );
				}
			}
			return platforms;
		}
	}
}
