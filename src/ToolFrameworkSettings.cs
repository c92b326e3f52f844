/*
 * Exposes some application settings as static members; setting MaxMostRecentFiles changes only the
 * in-memory value until Save persists it.
 */
using ToolFramework.Properties;

namespace ToolFramework
{
	public class ToolFrameworkSettings
	{
		public static void Save()
		{
			Settings.Default.Save();
		}

		public static int MaxMostRecentFiles
		{
			get { return Settings.Default.MaxMostRecentFiles; }
			set { Settings.Default.MaxMostRecentFiles = value; }
		}

		public static string GameDirectory
		{
			get { return Settings.Default.GameDirectory; }
		}
	}
}
