/*
 * Builds a list of files to check in, each with a lock flag, and finds the Subversion working-copy
 * root above the first of them. Every path goes through AddCheckIn, which makes it absolute, drops
 * files that don't exist, rewrites it in its on-disk capitalization and skips exact duplicates.
 * The stored list therefore holds each existing file once, in one spelling. ContainsSubPath and
 * GetWorkingCopyRoot read that normalized list.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ToolFramework
{
    public class DocumentChangelist
    {
        /// <summary>
        /// One entry; as stored by AddCheckIn, the path is absolute and capitalization-corrected,
        /// and m_needsLock says whether the file should be locked.
        /// </summary>
        public struct CheckIn
        {
            public string m_filepath;
            public bool m_needsLock;
        };
        private List<CheckIn> m_checkins = new List<CheckIn>();

        public string GetWorkingCopyRoot(SharpSvn.SvnClient client)
        {
            // An empty changelist has no starting path, so the root is reported as an empty
            // string.
            if (IsEmpty)
                return "";

            string working_copy_path = m_checkins[0].m_filepath;
            string last_good = working_copy_path;
            try
            {
                // Climbs from the first file one parent at a time. Past the drive root,
                // GetDirectoryName returns null, which both Exists calls reject, so the loop ends
                // there. Example: for C:\wc\a\b.txt, if GetInfo succeeds for b.txt, a and wc and
                // then throws on C:\, the result is C:\wc.
                while (File.Exists(working_copy_path) || Directory.Exists(working_copy_path))
                {
                    SharpSvn.SvnInfoEventArgs args;
                    client.GetInfo(working_copy_path, out args);
                    // Updated only after GetInfo returns, so the empty catch leaves it at the
                    // highest path Subversion accepted, or at the file itself if the first call
                    // fails.
                    last_good = working_copy_path;
                    working_copy_path = Path.GetDirectoryName(working_copy_path);
                }
            }
            catch (Exception)
            {
            }

            return last_good;
        }
        /// <summary>
        /// Prefix match that ignores case and ends at a separator, so a folder path matches every
        /// file beneath it and not a sibling folder whose name starts with its name.
        /// </summary>
        public bool ContainsSubPath(string filepath)
        {
            // Trailing separators are trimmed so "C:\wc\" tests like "C:\wc", and the character
            // check below looks just past the folder name.
            filepath = filepath.TrimEnd('\\', '/');
            foreach (var checkin in m_checkins)
            {
                if (checkin.m_filepath.IndexOf(filepath, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                    (checkin.m_filepath.Length == filepath.Length || checkin.m_filepath[filepath.Length] == '\\' || checkin.m_filepath[filepath.Length] == '/'))
                {
                    return true;
                }
            }
            return false;
        }
        public void AddPath(string filepath, bool needsLock)
        {
            CheckIn toAdd = new CheckIn();
            toAdd.m_filepath = filepath;
            toAdd.m_needsLock = needsLock;
            // The bool from AddCheckIn is dropped, so missing files and duplicates are ignored
            // silently.
            AddCheckIn(toAdd);
        }
        public void AddPath(string filepath)
        {
            CheckIn toAdd = new CheckIn();
            toAdd.m_filepath = filepath;
            toAdd.m_needsLock = false;
            AddCheckIn(toAdd);
        }
        private bool AddCheckIn(CheckIn toAdd)
        {
            // Relative paths are resolved against the process's current directory before the
            // existence test.
            toAdd.m_filepath = Path.GetFullPath(toAdd.m_filepath);
            if (!File.Exists(toAdd.m_filepath))
            {
                return false;
            }
            toAdd.m_filepath = ToolUtil.GetProperFilePathCapitalization(toAdd.m_filepath);

            foreach (CheckIn checkIn in m_checkins)
            {
                if (checkIn.m_filepath.Equals(toAdd.m_filepath))
                {
                    return false;
                }
            }

            m_checkins.Add(toAdd);
            return true;
        }

        /// <summary>
        /// Returns the internal list itself, typed as IEnumerable, rather than a copy.
        /// </summary>
        public IEnumerable<CheckIn> CheckIns { get { return m_checkins; } }
        public bool IsEmpty { get { return m_checkins.Count == 0; } }
    }
}
