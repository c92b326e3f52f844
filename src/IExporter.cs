/*
 * Converts tool documents to other formats through a step-driven protocol: a caller calls
 * StartExport, then calls StepExport while Result stays Exporting, and calls EndExport last. Each
 * step returns coloured log lines. MultiExporter recursively collects every file with one
 * extension and handles one file per step. For each file it loads the document and, for each
 * export platform, runs a nested exporter from CreateExporter through the same protocol.
 * MultiResaveExporter keeps that file loop but writes each document back to its own path instead
 * of exporting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;


namespace ToolFramework
{
    /// <summary>
    /// Class responsible to converting a ToolDocument into another format
    /// </summary>
    public abstract class IExporter
    {
        #region Types
        /// <summary>
        /// Result starts at Exporting, and a driver such as MultiExporter.OnLoadDocument keeps
        /// stepping while it stays there; an exporter ends the loop by moving it to Success or
        /// Fail.
        /// </summary>
        public enum eResult
        {
            Exporting,
            Success,
            Fail
        };

        public struct ExportOutput
        {
            /// <summary>
            /// A line logged without a colour is shown in black; MultiExporter logs failures in Red
            /// and resaves in Green.
            /// </summary>
            public ExportOutput(string txt)
            {
                line = txt;
                color = Color.Black;
            }

            public ExportOutput(string txt, Color clr)
            {
                line = txt;
                color = clr;
            }

            public Color color;
            public string line;
        }
        #endregion

        #region Members
        /// <summary>
        /// A percentage that derived exporters update during StepExport; MultiExporter clamps it
        /// with Math.Min so it never exceeds 100.
        /// </summary>
        protected int m_progress = 0;
        protected string m_status = "";
        protected eResult m_result = eResult.Exporting;
        #endregion

        #region Functions
        public abstract void            StartExport();                      // Start export process
        public abstract List<ExportOutput> StepExport();                    // Step a single export operation, returns log output, sets Result when finished exporting
        public abstract void            EndExport();                        // End export process
        #endregion

        #region Properties
        public eResult Result
        {
            get { return m_result; }
            set { m_result = value; }
        }
        public string Status
        {
            get { return m_status; }
        }
        public int Progress
        {
            get { return m_progress; }
        }
        public abstract String          Filename{ get; }                       // Return the name of the currently exporting file
        #endregion
    };

    public abstract class MultiExporter : IExporter
    {
        private string                  m_directory;                            // Directory to search for files to export
        private string                  m_fileExt;                              // File ext for files to export
        private int                     m_fileIndex = 0;                        // Index of file we are currently exporting
        private int                     m_errorCount = 0;                       // Total number of files that failed
        private List<string>            m_files = new List<string>();           // Files found to export
        private string                  m_currentExportFile = "";               // File currently being exported

        public MultiExporter(string directory, string fileExt)
        {
            m_directory = directory;
            m_fileExt = fileExt;
        }

        /// <summary>
        /// Searches the directory and all its subdirectories; the list is only read by StepExport,
        /// so this must run before the first step.
        /// </summary>
        public override void StartExport()
        {
            // Gather up list of files to export.
            DirectoryInfo dir = new DirectoryInfo(m_directory);
            FileInfo[] files = dir.GetFiles("*" + m_fileExt, SearchOption.AllDirectories);
            foreach (FileInfo file in files)
            {
                // The wildcard pattern can also match longer extensions, so only files whose
                // extension equals m_fileExt exactly (an ordinal, case-sensitive comparison) are
                // kept.
                if (Path.GetExtension(file.FullName) == m_fileExt)
                {
                    m_files.Add(file.FullName);
                }
            }
        }

        // Perform one steps export
        public override List<IExporter.ExportOutput> StepExport()
        {
            List<IExporter.ExportOutput> output = new List<IExporter.ExportOutput>();

            // Perform the step
            if (m_fileIndex >= m_files.Count)
            {
                // One extra step after the last file reports the totals, with failures counted by
                // ExportFile, and sets Success; when no files were found this is the very first
                // step.
                output.Add(new IExporter.ExportOutput(String.Format("Exported {0} of {1} files.", m_files.Count - m_errorCount, m_files.Count)));
                m_result = eResult.Success;
            }
            else
            {
                 // Export this file
                 m_currentExportFile = m_files[m_fileIndex];
                 // ExportFile logs and counts failures instead of throwing, so the index always
                 // advances and one bad file does not stop the batch.
                 ExportFile(m_currentExportFile, output);
                 ++m_fileIndex;
            }

            // Update progress var
            m_progress = Math.Min(100, ((100 * m_fileIndex) / (m_files.Count + 1)));

            // The progress computed above divides by Count + 1, which avoids dividing by zero on
            // an empty list and treats the summary as a step: with 3 files it reads 25, 50 and 75,
            // and stays at 75 on the summary step.
            return output;
        }

        private void ExportFile(String file, List<IExporter.ExportOutput> output)
        {
            // Any exception from loading or from OnLoadDocument, including one thrown by a nested
            // exporter, lands in the catch, so a file can log 'Loaded' and still count as failed.
            try
            {
                ToolDocument doc = ToolDocument.LoadDocument(file, true);

                output.Add(new IExporter.ExportOutput(String.Format("Loaded '{0}'.", file), Color.Black));

                OnLoadDocument(doc, output);
            }
            catch (Exception e)
            {
                output.Add(new IExporter.ExportOutput(String.Format("Failed export of '{0}':\n{1}.", file, e.ToString()), Color.Red));
                m_errorCount++;
            }
        }

        protected virtual void OnLoadDocument(ToolDocument doc, List<IExporter.ExportOutput> output)
        {
            // Each platform is handled independently; a missing export directory is logged in red
            // and skipped, but it does not add to the error count.
            foreach (Sys.Utils.Platform exportPlatform in Sys.Utils.PlatformUtil.GetExportPlatforms(doc.ExportPlatforms))
            {
                string exportDirectory = doc.ExportDirectory(exportPlatform);
                if (!System.IO.Directory.Exists(exportDirectory))
                {
                    output.Add(new IExporter.ExportOutput(String.Format("Export directory {0} does not exist for {1} -- skipping", exportDirectory, doc.Filename), Color.Red));
                }
                else
                {
                    // The nested exporter runs synchronously to completion and its log lines are
                    // merged into this step's output; it must leave Exporting at some point or
                    // this loop never ends, and a null step result is tolerated.
                    IExporter exporter = CreateExporter(doc, exportPlatform);
                    if (exporter != null)
                    {
                        exporter.StartExport();
                        while (exporter.Result == IExporter.eResult.Exporting)
                        {
                            List<ExportOutput> exportoutput = exporter.StepExport();
                            if (null != exportoutput)
                            {
                                output.AddRange(exportoutput);
                            }
                        }
                        exporter.EndExport();
                    }
                }
            }
        }

        /// <summary>
        /// With this default of null, OnLoadDocument exports nothing for any platform, so a file
        /// only logs 'Loaded'.
        /// </summary>
        protected virtual IExporter CreateExporter(ToolDocument doc, Sys.Utils.Platform platform)
        {
            return null;        // Derived classes should override this to create the doc export
        }

        public override void EndExport()
        {
        }

        /// <summary>
        /// Holds the file most recently taken by StepExport; it is empty before the first step and
        /// unchanged by the summary step.
        /// </summary>
        public override String Filename
        {
            get { return m_currentExportFile; }
        }
    }

    /// <summary>
    /// ExportFile loads with autoPatch set, so this rewrites each matching file through the current
    /// serializer; no export directory or CreateExporter is involved.
    /// </summary>
    public class MultiResaveExporter : MultiExporter
    {
        public MultiResaveExporter(string directory, string fileExt) : base(directory, fileExt)
        {}

        protected override void OnLoadDocument(ToolDocument doc, List<IExporter.ExportOutput> output)
        {
            // Override load document to just resave  - we don't need to export
            ToolDocument.SaveDocument(doc, doc.Filepath);
            output.Add(new IExporter.ExportOutput(String.Format("Resaved document {0}", doc.Filename), Color.Green));
        }
    }

}
