using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using ToolFramework.ToolCommands;
using Sys.Utils;
using System.Windows.Forms;

namespace ToolFramework
{
    [XmlRootAttribute("ToolDocument", IsNullable = false)]
    public abstract class ToolDocument
    {
        #region Members
        /// <summary>
        /// Assigned from a static counter at construction, so every instance, loaded copies of one
        /// file included, gets its own ID.
        /// </summary>
        private uint m_instanceID = s_nextInstanceID++;
        private String m_filename = "";                             // Document filename
        private String m_filepath = "";                             // Document filepath
        private ToolDocument m_parentDoc = null;                    // Parent document
        private List<ToolDocument> m_childDocs = new List<ToolDocument>(); // Child documents

        // Command stack support
        private ToolCommandStack m_cmdStack = new ToolCommandStack();
        #endregion

        #region Types
        // Delegates for doc changed events.
        public delegate void DocChangedEvent(ToolDocument doc, ToolCommand cmd);
        /// <summary>
        /// Returning false from any listener vetoes the change.
        /// </summary>
        public delegate bool DocChangingEvent(ToolDocument doc, ToolCommand cmd, ToolCommandStack.eState state);
        #endregion

        #region Functions
        // Constructor
        public ToolDocument()
        {
            // Add delegates to get changed notices from command stack
            m_cmdStack.commandStackChangedEvent += new ToolCommandStack.OnCommandStackChanged(CommandStackChangedEvent);
            m_cmdStack.commandStackChangingEvent += new ToolCommandStack.OnCommandStackChanging(CommandStackChangingEvent);
        }

        // Save document to a file
        public static void SaveDocument<T>(ToolDocument doc, String pathname)
        {
            SaveDocumentInternal(doc, pathname, new System.Type[] { typeof(T) });

            // Save all child docs
            doc.SaveDependents();
        }

        public static void SaveDocument(ToolDocument doc, String pathname)
        {
            // The default type list reuses the cached serializer.
            SaveDocumentInternal(doc, pathname, ToolDocumentTypes.DocTypes);

            // Save all child docs
            doc.SaveDependents();
        }
        
        // Load T document from a file
        public static T LoadDocument<T>(String pathname, bool autoPatch) where T : ToolDocument
        {
            T doc = (T)LoadDocumentInternal(pathname, autoPatch, new System.Type[] { typeof(T) });

            if (null != doc)
                doc.OnLoadDocument();

            return doc;
        }

        // Load document of unknown type
        public static ToolDocument LoadDocument(String pathname, bool autoPatch)
        {
            ToolDocument doc = LoadDocumentInternal(pathname, autoPatch, ToolDocumentTypes.DocTypes);

            if (null != doc)
                doc.OnLoadDocument();

            return doc;
        }

        /// <summary>
        /// Load a dependent of type T with supplied pathname. If the doc is already loaded it is returned,
        /// otherwise it is loaded and returned.
        /// 
        /// Dependents are saved as child documents and are destroyed with their parent
        /// </summary>
        public T LoadDependent<T>(String pathname) where T : ToolDocument
        {
            // Look for loaded docs first
            ToolDocument doc = null;
            // Child lookup compares full paths, since Filepath is always stored fully qualified.
            pathname = Path.GetFullPath(pathname);
            doc = m_childDocs.Find(delegate(ToolDocument curDoc)
            {
                return curDoc.Filepath == pathname;
            });
            
            if (null == doc)
            {
                // Load doc
                doc = LoadDocumentInternal(pathname, true, new System.Type[] { typeof(T) });

                if (null != doc)
                {
                    // The parent link makes change notifications and vetoes from this child also
                    // reach this document.
                    doc.m_parentDoc = this;

                    // Add to child doc list
                    m_childDocs.Add(doc);

                    // Tell doc its loaded
                    doc.OnLoadDocument();
                }
            }

            return (T)doc;
        }

        // Note: dependent docs should be closed with UnloadDependent
        public void UnloadDependent(ToolDocument doc)
        {
            // Remove from child doc list
            m_childDocs.Remove(doc);
            doc.m_parentDoc = null;
        }

        // Does this ToolDocument hold an embedded version of doc? Some documents hold internal copies of documents,
        // this method allows such documents to be edited correctly.
        public bool IsDependent(ToolDocument doc)
        {
            // Check whether doc is in our list of child docs - if so return true
            foreach (ToolDocument childDoc in m_childDocs)
            {
                if (childDoc == doc)
                    return true;
                else
                if (childDoc.IsDependent(doc))
                    return true;
            }

            // not found, return false
            return false;
        }

        // Function to convert documents xml format to a new version
        public static bool PatchDocument(String filename, String patchfile, Type documentType, int fromVersion, int toVersion)
        {
            // Any failure is logged and returns false rather than throwing.
            try
            {
                string sourcefile = filename;

                LogFile.Print(String.Format("ToolDocument.PatchDocument - patching '{0}' (v{1}) to '{2}' (v{3})", filename, fromVersion, patchfile, toVersion));

                // Make a backup - sometimes these patches go bad!
                File.Copy(filename, filename + ".bak", true);
                
                // Applies one embedded transform per version step; a gap anywhere in the chain
                // fails the whole patch.
                for(int i = fromVersion; i < toVersion; ++i)
                {
                    // Open the patch file
		            XmlReader xslReader = FindDocumentPatch(documentType, i, i + 1);						
                    if (xslReader == null)
                    {
                        throw new System.Exception("Patch file not found");
                    }

                    System.Xml.Xsl.XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform();
                    transform.Load(xslReader);
                    xslReader.Close();

                    // Output to temp file
                    String tempoutput = Path.GetTempFileName();
                    transform.Transform(sourcefile, tempoutput);

                    // Delete the source file if we are not the first patch
                    if(i != fromVersion)
                        File.Delete(sourcefile);

                    // Advance to the next source file
                    sourcefile = tempoutput;	
                }

                // Copy to output file
                File.Copy(sourcefile, patchfile, true);

                // Delete the temp file
                File.Delete(sourcefile);

                return true;
            }
            catch (Exception e)
            {
                LogFile.Print(String.Format("\tPatch failed.\n{0}", e.ToString()));
                return false;
            }
        }

        // Do some work and add command to the stackstack
        public void Do(ToolCommand cmd)
        {
            m_cmdStack.Do(cmd);
        }

        /// <summary>
        /// Raises a change notification carrying tags without putting anything on the undo stack.
        /// </summary>
        public void DoNothing(int[] tags)
        {
            NotifyDocChangedEvent(this, new VoidCommand(tags));
        }

        // Undo some work
        public void Undo()
        {
            m_cmdStack.Undo();
        }

        // Redo work
        public void Redo()
        {
            m_cmdStack.Redo();
        }
        #endregion

        #region Properties
        // Filename formatted for display
        public String DisplayFilename
        { 
            get 
            {
                String name = "";
                if(m_filename.Length == 0)
                    name = "Untitled";
                else
                    name = Path.GetFileName(m_filename);

                if(Dirty)
                    name += "*";

                return name;
            }
        }

        // Filename property
        public String Filename
        {
            get { return m_filename; }
        }

        // Default filename property
        public virtual String DefaultFilename
        {
            get { return ""; }
        }

        // Filepath
        public String Filepath
        {
            get { return m_filepath; }
        }

        // Unique identifier for the document, different for each open instance of the document.
        public uint InstanceID
        {
            get { return m_instanceID; }
        }

        // Check if the document - or any of its dependent documents - are dirty
        public bool Dirty
        {
            get
            {
                if (m_cmdStack.HasChanges)
                    return true;

                // Dirty if any child, at any depth, has unsaved commands.
                return m_childDocs.Any(doc => doc.Dirty);
            }
        }

        // Check if the document can be modified, eg its file is not read only
        public virtual bool CanModify
        {
            get
            {
                if (File.Exists(Filepath))
                {
                    FileInfo fileInfo = new FileInfo(Filepath);
                    if (fileInfo.IsReadOnly)
                        return false;
                }
                return true;
            }
        }

        // Command stack for undo/redo support
        public ToolCommandStack CommandStack
        {
            get { return m_cmdStack; }
        }

        // Dependent document properties
        public ToolDocument ParentDoc
        {
            get { return m_parentDoc; }
        }

        public ToolDocument RootDoc
        {
            get 
            {
                ToolDocument doc = this;
                while (doc.ParentDoc != null)
                {
                    doc = doc.ParentDoc;
                }
                return doc;
            }
        }

        [XmlIgnore]
        public List<ToolDocument> ChildDocuments
        {
            get { return m_childDocs; }
        }

        // Any unhandled XML goes in here so we will save it back again
        [XmlAnyElementAttribute()]
        public XmlElement[] UnknownElements
        {
            get { return m_unknownElements; }
            set { m_unknownElements = value; }
        }

        #endregion

        #region Protected methods
        // Implement to save document. Implementation of this will vary.
        protected abstract void OnSaveDocument();

        // Implement to load document to runtime version
        protected abstract void OnLoadDocument();

        // Implement to pre process document before saving to XML
        protected virtual bool OnPreSaveDocument(string pathname)
        {
            return true;
        }

        // The directory this document is typically saved in, used for file/save dialogs
        public abstract string SaveDirectory
        {
            get;
        }


        /// <summary>
        /// The directory this document is exported to
        /// </summary>
        /// <param name="exportPlatform">The game platform being exported too</param>
        public abstract string ExportDirectory(Sys.Utils.Platform exportPlatform);

        // The extension this document typically uses, used for file/save dialogs
        public abstract string SaveExtension
        {
            get;
        }

        // The name of this document, used for file/save dialogs titles
        public abstract string DocumentName
        {
            get;
        }

        public abstract int MaxOpen
        {
            get;
        }
        public abstract int Version
        {
            get;
            set;
        }

        /// <summary>
        /// Platforms that this document can export too - used for SCM calls to make sure we don't break other platform versions
        /// </summary>
        public virtual int ExportPlatforms
        {
            // Platform bit mask; its meaning comes from PlatformUtil.GetExportPlatforms.
            get { return 3; }
        }

        /// <summary>
        /// Called to check validity of supplied filename. Implement in inherited classes if required.
        /// </summary>
        /// <param name="filename">Filename to check</param>
        /// <returns>True if valid, false if not</returns>
        public virtual bool IsValidFilename(string filename)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return false;
            }

            // Names containing a space are rejected.
            if(filename.Contains(" "))
            {
                return false;
            }

            return true;
        }

        public virtual void ExportDocument(List<Sys.Utils.Platform> exportPlatforms)
        {
            throw new Exception("No export for document implemented");
        }

        public virtual void CreateChangelist(DocumentChangelist changelist, Sys.Utils.Platform platform)
        {

        }

        public virtual void OnChangelistCommitted(DocumentChangelist changelist)
        {

        }

        public virtual void OnDocumentChanged(bool attributesModified)
        {
        }
        #endregion

        #region Internal methods
        // Save any dependent documents
        void SaveDependents()
        {
            foreach (ToolDocument doc in m_childDocs)
            {
                // Save file
                SaveDocumentInternal(doc, doc.Filepath, new System.Type[] { doc.GetType() });
                doc.SaveDependents();
            }
        }

        // Gets the serializer, if its just the default one uses a static member to cache it
        static XmlSerializer GetDocumentSerializer(System.Type[] docTypes)
        {
            XmlSerializer serializer;
            // Only the default type list is cached, because XmlSerializer construction is
            // expensive; other lists build a new serializer each call.
            if(docTypes.SequenceEqual(ToolDocumentTypes.DocTypes))
            {
                if (s_serializer == null)
                {
                    s_serializer = new XmlSerializer(typeof(ToolDocument), docTypes);
                }
                serializer = s_serializer;
            }
            else
            {
                serializer = new XmlSerializer(typeof(ToolDocument), docTypes);
            }

            return serializer;
        }

        // Find a patch file to convert a particular document type, both documents should be savable types
        static XmlReader FindDocumentPatch(System.Type documentType, int fromVersion, int toVersion)
        {
            // Resource name pattern: Namespace.Patches.TypeName-from-to.xslt, embedded in the
            // assembly defining the type. Example: version 2 to 3 of Foo in Ns gives
            // "Ns.Patches.Foo-2-3.xslt".
            string patchFile = string.Format("{0}.Patches.{1}-{2}-{3}.xslt", documentType.Namespace, documentType.Name, fromVersion, toVersion);
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(documentType);
            System.IO.Stream stream = assembly.GetManifestResourceStream(patchFile);
            if(stream == null)
            {
                return null;
            }

            return XmlReader.Create(stream, new XmlReaderSettings { CloseInput = true });
        }

        // Internal method of saving a file - saving isn't well suited to generics
        static void SaveDocumentInternal(ToolDocument doc, String pathname, System.Type[] docTypes)
        {
            // If pre-save declines, nothing is written and the stack stays dirty, but
            // OnSaveDocument still runs.
            if (doc.OnPreSaveDocument(pathname))
            {
                LogFile.Print(String.Format("\tSaving {0} to {1}", doc.DocumentName, pathname));

                // Get start time in ms - used to monitor slow saves
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // Save to a temp file first, its much faster and prevents overwriting file on failure
                string tempfile = Path.GetTempFileName();

                // make sure full path is saved, some documents refer to filename, and assume its full path.
                pathname = Path.GetFullPath(pathname);

                // Write out xml
                using (StreamWriter stream = new StreamWriter(tempfile))
                {
                    XmlSerializer serializer = GetDocumentSerializer(docTypes);
                    serializer.Serialize(stream, doc);
                    LogFile.Print("\t\tSaving took {0} ms for {1} kb", stopwatch.ElapsedMilliseconds, stream.BaseStream.Length / 1024);
                }

                stopwatch.Reset();
                stopwatch.Start();

                // Copy temp file over the destination
                File.Copy(tempfile, pathname, true);

                // Delete temp file
                File.Delete(tempfile);

                // Update doc properties
                doc.UpdateFilePath(pathname);

                // Let command stack know document was saved, so it can keep track of changes
                doc.m_cmdStack.SaveChanges();

                LogFile.Print(String.Format("\t\tWriting to file took {0} ms", stopwatch.ElapsedMilliseconds));
            }

            doc.OnSaveDocument();
        }

        // Load a file from file
        static ToolDocument LoadDocumentInternal(String pathname, bool autoPatch, System.Type[] docTypes)
        {
            // Make sure fullpath is saved, some documents refer to filename and assume its the full path
            pathname = Path.GetFullPath(pathname);

            try
            {
                // Log load
                LogFile.Print(String.Format("\tLoading {0}", pathname));

                // Get start time in ms - used to monitor slow loads
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                ToolDocument doc;
                using (FileStream stream = new FileStream(pathname, FileMode.Open, FileAccess.Read))
                {
                	XmlSerializer serializer = GetDocumentSerializer(docTypes);
					doc = (ToolDocument)serializer.Deserialize(stream);

					// Update file path of object
					doc.UpdateFilePath(pathname);
                }

                LogFile.Print("\t\tLoading took {0} ms for {1}", stopwatch.ElapsedMilliseconds, pathname);

                // Return loaded doc
                return doc;
            }
            catch (Exception e)
            {
                // Check if failed to load due to version error, if so try to patch the document, if patch fails
                // raise an error
                if (e.InnerException is InvalidToolDocumentVersionException)
                {
                    InvalidToolDocumentVersionException ex = (InvalidToolDocumentVersionException)e.InnerException;
                    if (autoPatch)
                    {
                        // Patches in place, overwriting the source file.
                        String patchedXml = pathname;
                        if (ToolDocument.PatchDocument(pathname, patchedXml, ex.DocumentType, ex.Version, ex.ExpectedVersion))
                        {
                            // Reloads with patching off so a failed upgrade cannot recurse
                            // endlessly.
                            return LoadDocumentInternal(patchedXml, false, docTypes);
                        }
                    }

                    // Rethrowing the inner exception gives callers the version error itself.
                    throw ex;
                }

                throw e;
            }
        }

        private void CommandStackChangedEvent(ToolCommand cmd)
        {
            // Let the document know that its changed, handled here as we need to
            // pass down the document chain to concrete doc type, who can call event handlers (which are not overrideable)
            NotifyDocChangedEvent(this, cmd);
        }

        private bool CommandStackChangingEvent(ToolCommand cmd, ToolCommandStack.eState state)
        {
            // Let the document know that its changing, handled here as we need to
            // pass down the document chain to concrete doc type, who can call event handlers (which are not overrideable)
            return NotifyDocChangingEvent(this, cmd, state);
        }

        // Called by the command stack to check whether the doc has changed
        private void NotifyDocChangedEvent(ToolDocument doc, ToolCommand cmd)
        {
            // Notify any listeners that this document has changed
            if (OnDocChangedEvent != null)
            {
                OnDocChangedEvent(doc, cmd);
            }

            // Notify parent that this document has changed
            if (m_parentDoc != null)
            {
                m_parentDoc.NotifyDocChangedEvent(doc, cmd);
            }
        }

        // Called by the command stack to check whether the doc is changing
        private bool NotifyDocChangingEvent(ToolDocument doc, ToolCommand cmd, ToolCommandStack.eState state)
        {
            // Notify any listeners that this document is changing
            if (OnDocChangingEvent != null)
            {
                if (OnDocChangingEvent(doc, cmd, state) == false)
                {
                    return false;
                }
            }

            // Notify parent that this document is changing
            if (m_parentDoc != null)
            {
                if (m_parentDoc.NotifyDocChangingEvent(doc, cmd, state) == false)
                {
                    return false;
                }
            }

            return true;
        }

        void UpdateFilePath(String pathname)
        {
            // Update doc properties
            m_filepath = pathname;
            m_filename = Path.GetFileName(pathname);
        }
        #endregion

        #region Events
        // Event for when the document changes. Gets attached to command stack, which is aware when the document has changed
        public event DocChangedEvent OnDocChangedEvent;

        // Event for when the document is going to change. Gets attached to command stack, which is aware when the document is changing.
        public event DocChangingEvent OnDocChangingEvent;
        #endregion

        #region Members
        /// <summary>
        /// Keeps XML this type doesn't handle, so a resave writes it back unchanged.
        /// </summary>
        private XmlElement[] m_unknownElements;                     // Unhandled xml elements

        static XmlSerializer s_serializer;
        static uint s_nextInstanceID = 1;
        #endregion
    }
}
