/*
 * Writes log lines both to the console and to a text file in the working directory. Init must run
 * first: it stores in a static writer the first of tool.log, tool1.log … tool9.log that can be
 * opened, and Print and Shutdown share that writer. Every Print flushes at once, so the file stays
 * current.
 */
using System;
using System.IO;

namespace ToolFramework
{
    public class LogFile
    {
        static TextWriter s_writer;
        const int TRY_COUNT = 10;
        static bool isSilent = false;

        public static void Init()
        {
            // The loop ends as soon as a writer opens or after ten tries; if tool.log cannot be
            // opened, the pass with i = 1 tries tool1.log.
            for ( int i = 0; (s_writer == null) && ( i < TRY_COUNT); ++i )
            {
                string suff = i == 0 ? "" : i.ToString();
                string filename = string.Format("tool{0}.log", suff);
                try
                {
                    s_writer = new StreamWriter(filename);
                }
                catch (Exception )
                {
                    s_writer = null;
                }
            }
        }

        public static void Shutdown()
        {
            s_writer.Flush();
            s_writer.Close();
        }

        /// <summary>
        /// Any exception is swallowed, including one from a writer Init never opened, so logging
        /// does not throw to the caller; if the console write throws, the file write is skipped.
        /// </summary>
        public static void Print(string line)
        {
            try
            {
                Console.WriteLine(line);
                s_writer.WriteLine(line);
                s_writer.Flush();
            }
            catch (Exception)
            {
            }
        }

        public static void Print(string line, params object[] args)
        {
            try
            {
                Console.WriteLine(line, args);
                s_writer.WriteLine(line, args);
                s_writer.Flush();
            }
            catch (Exception)
            {
            }
        }

        public static void SetSilent(bool newSilent)
        {
            isSilent = newSilent;
        }

        public static bool IsSilent()
        {
            return isSilent;
        }
    }
}
