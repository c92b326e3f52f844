/*
 * Static helpers for the tools: the focused control, colour packing and export, path
 * relativization, unique names, folder timestamps, export file and folder prompts, deep copies,
 * child processes and on-disk path capitalization. The path helpers match a directory anywhere
 * inside a path, and a match only counts when a separator follows it. Also defines the exception
 * raised for a document version mismatch.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace ToolFramework
{
	public class ToolUtil
	{
		[DllImport( "user32.dll" )]
		static extern IntPtr GetFocus();

		// http://stackoverflow.com/questions/2408897/how-to-know-which-winform-control-has-the-focus
		public static Control GetFocusControl()
		{
			// GetFocus gives the focused window of the calling thread's message queue;
			// Control.FromHandle returns null when that handle belongs to no WinForms control.
			return Control.FromHandle( GetFocus() );
		}

		public static int ToRGBA( Color c )
		{
			// Packs A into the top byte, then B and G, with R in the lowest byte. Example: A=255,
			// R=1, G=2, B=3 gives 0xFF030201, which is negative as an int because A sets the sign
			// bit.
			return (c.A << 24) | (c.B << 16) | (c.G << 8) | c.R;
		}

		public static void ExportColor( BinaryWriter writer, System.Drawing.Color c )
		{
			// Each channel is a byte, so this writes four bytes in R, G, B, A order, the same
			// order ToRGBA has in little-endian memory.
			writer.Write( c.R );
			writer.Write( c.G );
			writer.Write( c.B );
			writer.Write( c.A );
		}

        public static bool CanMakeRelativePath(string directory, string fullPath)
        {
            // Unlike MakeRelativePath, fullPath is not passed through GetFullPath and is matched
            // as given.
            string full_directory = Path.GetFullPath(directory).TrimEnd('\\', '/');

            // The added backslash lets a path equal to the directory pass the separator check
            // below.
            if (!fullPath.EndsWith("\\"))
                fullPath = fullPath + '\\';

            // The match may fall anywhere in fullPath, not only at its start, but must end at a
            // separator, so a sibling folder whose name starts with the directory's name fails.
            int dir_offset = fullPath.IndexOf(full_directory, StringComparison.OrdinalIgnoreCase);
            // The appended backslash also keeps this index inside the string, because a trimmed
            // directory name cannot end on that final character.
            if (dir_offset == -1 || (fullPath[dir_offset + full_directory.Length] != '\\' && fullPath[dir_offset + full_directory.Length] != '/'))
                return false;
            return true;
        }

		public static string MakeRelativePath( string directory, string fullPath )
		{
			// Example: with directory C:\game, the path C:\game\data\a.xml becomes data\a.xml,
			// C:\gamedata\x is returned whole, and C:\game itself becomes an empty string.
			string full_directory = Path.GetFullPath(directory).TrimEnd('\\', '/');
            fullPath = Path.GetFullPath(fullPath);

			int dir_offset = fullPath.IndexOf( full_directory, StringComparison.OrdinalIgnoreCase );
			if( dir_offset == -1 )
				return fullPath;
			string relativePath = fullPath.Substring(dir_offset + full_directory.Length);
			// A sibling folder whose name only starts with the directory's name is not beneath it.
			if( relativePath.Length > 0 && relativePath[0] != '\\' && relativePath[0] != '/' )
				return fullPath;
			relativePath = relativePath.TrimStart(new char[] { '\\', '/' });
			return relativePath;
		}

		public delegate bool IsUniqueName( string name );
		public static string MakeUniqueName( string defaultName, IsUniqueName fn )
		{
			// Tries defaultName first, then "name 1", "name 2" and so on, until fn accepts one. If
			// fn never returns true, the loop does not end.
			int c = 1;
			string name = defaultName;
			while( !fn( name ) )
				name = defaultName + " " + c++.ToString();
			return name;
		}

        public static DateTime GetLatestDateTime( string path )
        {
            // Starts from the folder's own write time and compares only the files directly inside
            // it, not those in subfolders.
            DateTime latest_time = Directory.GetLastWriteTime( path );
            foreach( string child in Directory.GetFiles( path ) )
            {
                DateTime time = File.GetLastWriteTime( child );
                if( time > latest_time )
                {
                    latest_time = time;
                }
            }

            return latest_time;
        }

        public static string QueryExportFile(string exportFile)
        {
            // Returns null when the target folder doesn't exist; GetDirectoryName of a bare root
            // gives null, which also fails this test. A path with a file name comes back
            // unchanged.
            string exportFileRoot = Path.GetFileNameWithoutExtension(exportFile);
            string exportFileExt = Path.GetExtension(exportFile);
            string exportDirectory = Path.GetDirectoryName(exportFile);

            if (!Directory.Exists(exportDirectory))
                return null;

            // An empty file name, as in "C:\out\", opens a save dialog in that folder, and
            // cancelling gives null.
            if (exportFileRoot.Length == 0)
            {
                var sfd = new SaveFileDialog();
                sfd.RestoreDirectory = true;
                sfd.InitialDirectory = Path.GetFullPath(exportDirectory);
                if (sfd.ShowDialog() == DialogResult.OK) exportFile = sfd.FileName;
                else exportFile = null;
            }
            return exportFile;
        }

        public static string QueryExportDirectory(ToolDocument doc, Sys.Utils.Platform platform)
        {
            // Lowercased here, so even an existing folder comes back lowercased without any
            // prompt.
            string exportDirectory = doc.ExportDirectory(platform).ToLower();

            if (!Directory.Exists(exportDirectory))
            {
                try
                {
                    Directory.CreateDirectory(exportDirectory);
                    // A folder that was created is returned at once. Only when creation fails does
                    // the user get asked.
                    return exportDirectory;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Failed to auto-create directory '{0}' : {1}", exportDirectory, e.ToString()); 
                }

                while (!Directory.Exists(exportDirectory) && exportDirectory.LastIndexOf('\\') != -1)
                {
                    // Drops one backslash-separated segment per pass until an existing folder
                    // remains, or no backslash is left.
                    exportDirectory = exportDirectory.Substring(0, exportDirectory.LastIndexOf('\\'));
                }
                var fbd = new FolderBrowserDialog();
                // The path left by the trimming loop seeds the folder browser, and cancelling
                // returns null.
                fbd.SelectedPath = Path.GetFullPath(exportDirectory);
                if (fbd.ShowDialog() == DialogResult.OK) exportDirectory = fbd.SelectedPath;
                else exportDirectory = null;
            }

            return exportDirectory;
        }

		public static T Duplicate<T>( T obj )
		{
			try
			{
				// Deep copy by an XML round trip, so only what XmlSerializer writes survives. Any
				// failure, including an unsupported type, is logged and default(T) is returned,
				// which is null for reference types.
				var xs = new XmlSerializer( typeof( T ) );
				StringBuilder sb = new StringBuilder();
				using( StringWriter writer = new StringWriter( sb ) )
				{
					xs.Serialize( writer, obj );
					writer.Close();
				}
				using( StringReader reader = new StringReader( sb.ToString() ) )
				{
					return (T)xs.Deserialize( reader );
				}
			}
			catch( Exception e )
			{
                Console.WriteLine( "Duplicate - failed serialization for type {0} : {1}", obj.GetType().FullName, e.ToString() ); 
			}
            return default(T);
		}

        public static int ExecuteAndWait(string command, string args)
        {
            Process process = new Process();
            process.StartInfo.FileName = command;
            process.StartInfo.Arguments = args;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
      
            process.Start();
            // Both streams are read asynchronously so the child cannot stall on a full pipe. No
            // handlers are attached, so the output is discarded.
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            process.WaitForExit();
            // The exit code is read before Dispose, which releases the process object.
            int exitCode = process.ExitCode;
            process.Dispose();
            return exitCode;
        }

		// probably not what you want, could be same issue as Path.GetFullPath which does not capitalize across local drives
		public static string GetProperDirectoryCapitalization(DirectoryInfo dirInfo)
		{
			// Recurses to the root, which is returned as given. Each level below looks itself up
			// in its parent to get the on-disk spelling, and [0] throws when that child is not
			// found. Example: c:\GAME\data becomes c:\Game\Data.
			DirectoryInfo parentDirInfo = dirInfo.Parent;
			if (null == parentDirInfo)
				return dirInfo.Name;
			return  Path.Combine(GetProperDirectoryCapitalization(parentDirInfo),
								 parentDirInfo.GetDirectories(dirInfo.Name)[0].Name);
		}

		public static string GetProperFilePathCapitalization(string filename)
		{
            // Corrects the folder part the same way, then the file name; [0] throws when the file
            // does not exist.
            FileInfo fileInfo = new FileInfo(filename);
			DirectoryInfo dirInfo = fileInfo.Directory;
			return Path.Combine( GetProperDirectoryCapitalization(dirInfo),
								dirInfo.GetFiles(fileInfo.Name)[0].Name);
		}

        public static Color Modulate(Color baseColor, Color modulateColor)
        {
            // Multiplies each channel by the other's fraction of 255 and truncates. Example: 200
            // with 128 gives 200 × 0.502 = 100.39, stored as 100.
            return Color.FromArgb((int)(baseColor.A * (modulateColor.A / 255f)),
                                  (int)(baseColor.R * (modulateColor.R / 255f)),
                                  (int)(baseColor.G * (modulateColor.G / 255f)),
                                  (int)(baseColor.B * (modulateColor.B / 255f)));
        }
	}

	/// <summary>
	/// Carries the document type together with the expected and actual version numbers. The base
	/// constructor is called without a message.
	/// </summary>
	public class InvalidToolDocumentVersionException : Exception
	{
		int m_expectedVersion;
		int m_version;
		Type m_documentType;

		public InvalidToolDocumentVersionException( Type documentType, int expectedVersion, int version )
		{
			this.m_documentType = documentType;
			this.m_expectedVersion = expectedVersion;
			this.m_version = version;
		}

		public int ExpectedVersion
		{
			get { return m_expectedVersion; }
		}

		public int Version
		{
			get { return m_version; }
		}

		public Type DocumentType
		{
			get { return m_documentType; }
		}
	}
}
