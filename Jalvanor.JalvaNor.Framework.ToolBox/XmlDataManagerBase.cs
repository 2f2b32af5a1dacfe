/*
 * Holds the settings and helpers shared by the XML data managers. These are the title, version and
 * comment written into the file, the file location, whether loading compares title and version,
 * and the last error. AutoSetTitle, AutoSetVersion and AutoSetFileName derive these values from
 * the Parent object's assembly and the application, and the subclasses call the title and
 * file-name helpers when the values are empty. Assigning a non-null Error raises the Message
 * event, which is how failures reach callers beyond a false result.
 */
using System;

using Jalvanor.JalvaNor.Framework.DataTypes;

namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    public abstract class XmlDataManagerBase
    {
        // Data Members
        protected bool                  m_CompareTitle = true;
        protected bool                  m_CompareVersion = true;
        /// <summary>
        /// Both allowance flags default to false, so only an exactly matching version passes
        /// CheckVersions.
        /// </summary>
        protected bool                  m_AllowOlderVersion;
        protected bool                  m_AllowNewerVersion;
        protected bool                  m_UseSpecialFolder;
        /// <summary>
        /// Used by AutoSetFileName only when m_UseSpecialFolder is set and a parent is known.
        /// </summary>
        protected Environment.SpecialFolder m_SpecialFolder = Environment.SpecialFolder.Personal;

        protected object                m_Parent = null;
        protected string                m_FileTitle = string.Empty;
        protected JalvanorVersion          m_FileVersion = new JalvanorVersion();
        protected string                m_FileComment = string.Empty;
        protected string                m_FullFileName = string.Empty;
        /// <summary>
        /// Appended directly after the title, so it must include its leading dot.
        /// </summary>
        protected string                m_FileExtension = ".confxml";
        protected Exception             m_Error = null;
        
        // Methods
        protected XmlDataManagerBase()
        { }
        
        // Properties
        public bool CompareTitle
        {
            get { return m_CompareTitle; }
            set { m_CompareTitle = value; }
        }

        public bool CompareVersion
        {
            get { return m_CompareVersion; }
            set { m_CompareVersion = value; }
        }

        public bool AllowOlderVersion
        {
            get { return m_AllowOlderVersion;}
            set { m_AllowOlderVersion = value; }
        }

        public bool AllowNewerVersion
        {
            get { return m_AllowNewerVersion; }
            set { m_AllowNewerVersion = value; }
        }

        public bool UseSpecialFolder
        {
            get { return m_UseSpecialFolder; }
            set { m_UseSpecialFolder = value; }
        }

        public Environment.SpecialFolder SpecialFolder
        {
            get { return m_SpecialFolder; }
            set { m_SpecialFolder = value; }
        }

        public string FileTitle
        {            
            get { return m_FileTitle; }
            set { m_FileTitle = value; }
        }

        public JalvanorVersion FileVersion
        {
            get { return m_FileVersion; }
            set { m_FileVersion = value; }
        }

        public string FileComment
        {            
            get { return m_FileComment; }
            set { m_FileComment = value; }
        }

        public string FullFileName
        {            
            get { return m_FullFileName; }
            set { m_FullFileName = value; }
        }

        public string FileExtension
        {
            get { return m_FileExtension; }
            set { m_FileExtension = value; }
        }

        /// <summary>
        /// A non-null value raises Message. ClearError and the ref paths in subclasses write
        /// m_Error directly and raise nothing.
        /// </summary>
        public Exception Error
        {
            get { return m_Error; }            
            protected set 
            { 
                m_Error = value;
                if (value != null)
                    OnMessage(value);
            }
        }

        public void ClearError() { m_Error = null; }
        // Methods
        public abstract void DefaultData( );

        /// <summary>
        /// The default title is the parent's assembly name followed by "_Data"; with no parent, the
        /// title is set to empty.
        /// </summary>
        public virtual void AutoSetTitle( )
        {
            string name = String.Empty;
            if ( m_Parent != null )
                name = m_Parent.GetType().Assembly.GetName().Name + "_Data";
            
            m_FileTitle = name;
        }

        /// <summary>
        /// Takes the parent assembly's version, so files saved later carry it and CheckVersions
        /// compares against it. Without a parent, the version is left as it was.
        /// </summary>
        public void AutoSetVersion()
        {
            if ( m_Parent != null )
                m_FileVersion = new JalvanorVersion( m_Parent.GetType().Assembly.GetName().Version );
        }

        public void AutoSetFileName()
        {
            string path = String.Empty;
                
            // The special-folder path is the folder, then CompanyName, then ProductName, and it is
            // created if missing. Otherwise the folder of the assembly containing this class is
            // used, which needs no parent.
            if (m_UseSpecialFolder && m_Parent != null) 
            {
                path = System.Environment.GetFolderPath(m_SpecialFolder) + "\\" +
                       System.Windows.Forms.Application.CompanyName + "\\" +
                       System.Windows.Forms.Application.ProductName;
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
                if (!di.Exists) di.Create();
            }
            else
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path = fi.DirectoryName;
            }

            if ( string.IsNullOrEmpty(FileTitle) )
                AutoSetTitle();
            
            // Example: a folder D, title App_Data and the default extension give
            // D\App_Data.confxml.
            m_FullFileName = path + "\\" + FileTitle + m_FileExtension;
        }

        /// <summary>
        /// Returns true when the file's version string parses and either equals AssemblyVersion or
        /// differs in a direction the flags allow. A parse failure returns false and sets Error.
        /// </summary>
        protected bool CheckVersions( JalvanorVersion AssemblyVersion, string FileVersion )
        {
            bool           result = false;
            int            cmpRes = 1; // assume parentVersion > fileVersion
            
            try
            {
                JalvanorVersion ver = new JalvanorVersion(FileVersion);
                cmpRes = AssemblyVersion.CompareTo(ver);
                result = cmpRes == 0;
                if (!result ) //check for allowance
                {
                    if ( cmpRes < 0 && m_AllowNewerVersion ) //new version (that is a higher version number) was found
                        result = true ;
                    else if ( cmpRes > 0 && m_AllowOlderVersion ) //old version (that is a lower version number) was found
                        result = true ;
                }

            }
            catch (Exception )
            {
                result = false;
                Error = new Exception("Not able to parse file version string.");
            }

            return result;
        }

        public event MessageEventHandler Message = null;
        /// <summary>
        /// The parameter hides the event here, so the event is reached as this.Message. A null text
        /// or no subscribers means nothing is raised.
        /// </summary>
        protected void OnMessage(string Message)
        {
            if ( Message == null || this.Message == null ) return ;

            this.Message(this, new MessageEventArgs(Message));
        }

        /// <summary>
        /// Here Message names the event, so this check is for subscribers; the exception is passed
        /// on as given.
        /// </summary>
        protected void OnMessage(Exception Error)
        {
            if ( Message == null ) return ;

            Message(this, new MessageEventArgs(Error));
        }
    }
}
