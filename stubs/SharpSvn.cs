// Stand-in for SharpSvn, whose Windows mixed-mode assembly cannot load under Mono: GetInfo hands on
// to the svn command line client (Debian's subversion).
using System;
using System.Diagnostics;

namespace SharpSvn
{
	public class SvnInfoEventArgs : EventArgs
	{
	}

	public class SvnClient
	{
		/// <summary>
		/// Runs "svn info" on the path; an svn error, such as a path outside any working copy,
		/// throws.
		/// </summary>
		public bool GetInfo( string target, out SvnInfoEventArgs info )
		{
			Process process = new Process();
			process.StartInfo.FileName = "svn";
			process.StartInfo.Arguments = "info --non-interactive \"" + target + "\"";
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.UseShellExecute = false;
			process.Start();
			process.StandardOutput.ReadToEnd();
			string error = process.StandardError.ReadToEnd();
			process.WaitForExit();
			if ( process.ExitCode != 0 )
				throw new Exception( error );
			info = new SvnInfoEventArgs();
			return true;
		}
	}
}
