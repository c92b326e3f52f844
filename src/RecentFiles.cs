/*
 * Keeps recently used file paths in the application settings as one string in which each path is
 * followed by ';'. AddRecentFile reads that list, moves or appends the path to the end and writes
 * it back, so the oldest entry comes first and the newest last.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ToolFramework
{
	public class RecentFiles
	{
		public static List<string> GetRecentFiles()
		{
			string filenames = Properties.Settings.Default.RecentFiles;
			List<string> recentFiles = new List<string>( );
			int firstColon = 0;
			// Only text ending in ';' becomes an entry: "a;b;" gives [a, b], a trailing "c" with
			// no ';' is dropped, and "" gives an empty list.
			int nextColon = filenames.IndexOf( ';',  firstColon );
			while ( nextColon > -1 )
			{
				string filename = filenames.Substring( firstColon, nextColon - firstColon );
				recentFiles.Add( filename );
				firstColon = nextColon + 1;
				nextColon = filenames.IndexOf( ';',  firstColon );
			}
			return recentFiles;
		}

		public static void SetRecentFiles( List<string> recentFiles )
		{
			string filenames = "";
			foreach( string filename in recentFiles )
			{
				filenames += filename;
				filenames += ';';
			}
			Properties.Settings.Default.RecentFiles = filenames;
			Properties.Settings.Default.Save( );
		}

		public static void AddRecentFile( string filePath )
		{
			// The path is made full and lowercased so that the same file reached through a
			// relative path or different letter case matches its existing entry.
			filePath = Path.GetFullPath( filePath ).ToLower( );
			List<string> recentFiles = GetRecentFiles( );
			for( int i = 0; i < recentFiles.Count; ++i )
			{
				string recentFile = recentFiles[ i ];
				if( recentFile == filePath )
				{
					recentFiles.RemoveAt( i );
					break;
				}
			}
			// Oldest entries are dropped from the front until there is room for one more: with a
			// maximum of 3, [a, b, c] plus d becomes [b, c, d]. With a maximum of 0 or less, the
			// list empties and the path is still added.
			while( recentFiles.Count > 0 && recentFiles.Count >= Properties.Settings.Default.MaxMostRecentFiles )
			{
				recentFiles.RemoveAt( 0 );
			}
			recentFiles.Add( filePath );
			SetRecentFiles( recentFiles );
		}
	}
}
