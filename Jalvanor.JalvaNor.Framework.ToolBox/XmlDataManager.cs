/*
 * Stores one object of type T in an XML file and reads it back. The file has a root
 * XmlDataManagerFile element with Title and Version attributes and a Data child holding T's XML.
 * LoadData and SaveData fill in a title and file name through the base class when none is set.
 * Loading checks title and version before parsing; with GenerateIfNotExists, a missing or rejected
 * file is replaced by a saved default. Results come back as bool, and the reason is left in Error
 * and raised as a Message event.
 */
using System;
using System.Text;

using System.Xml;
using Jalvanor.JalvaNor.Framework.DataTypes;

namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    [Serializable]
    public class XmlDataManager <T> : XmlDataManagerBase
        where T : new()
    {
        // Data Members
        public T Data = default(T);

        // Methods
        public XmlDataManager(object Parent)
        {
            m_Parent = Parent;
            Data = default(T);
        }

        public override void DefaultData()
        {
            Data = new T();
        }

        /// <summary>
        /// The title is the parent's assembly name and the type name joined by an underscore, e.g.
        /// assembly App and type Settings give "App_Settings"; with no parent it is just
        /// "Settings".
        /// </summary>
        public override void AutoSetTitle( )
        {
            string assemblyName = string.Empty;
            if ( m_Parent != null )
                assemblyName = m_Parent.GetType().Assembly.GetName().Name + "_";

            string type = typeof(T).Name;

            m_FileTitle = assemblyName + type;
        }
        
        public bool LoadData( string FullFileName, bool GenerateIfNotExists )
        {
            // The path is kept for later calls, so a following SaveData() writes to the same file.
            m_FullFileName = FullFileName;
            return LoadData(GenerateIfNotExists);
        }

        public bool LoadData( bool GenerateIfNotExists )
        {
            bool    result = false;
            XmlDocument  xmlDoc = null;
            string  fileTitle;
            string  fileVersion;

            // The title is filled before the file name because AutoSetFileName builds the name
            // from the title.
            if ( String.IsNullOrEmpty(m_FileTitle) )
                AutoSetTitle();
            
            if ( String.IsNullOrEmpty(m_FullFileName) )
                AutoSetFileName();
            
            if (System.IO.File.Exists(m_FullFileName))
            {
                try
                {
                    using (XmlTextReader xreader = new XmlTextReader(m_FullFileName))
                    {
                        xmlDoc = new XmlDocument();

                        xreader.WhitespaceHandling = WhitespaceHandling.None; //Ignore Whitespaces
                        xmlDoc.Load(xreader);
                        XmlElement root = xmlDoc.DocumentElement;

                        // check if it is for this application.
                        fileTitle = root.GetAttribute("Title");                                                 
                        fileVersion = root.GetAttribute("Version"); 
                        // On a mismatch the file's data is not read. With GenerateIfNotExists, the
                        // file is overwritten with Data (or a new T if Data is null), and the save
                        // result is returned.
                        if ( m_CompareTitle && fileTitle != FileTitle )
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(m_FullFileName);
                            Error = new Exception("The file: \r\n " + fi.Name + " (" + fileTitle + ")\r\ndoes not belong to this application (" + FileTitle + ")");
                            xreader.Close();
                            xmlDoc = null;

                            if ( GenerateIfNotExists )
                            {
                                if ( Data == null )
                                    Data = new T();

                                return SaveData();
                            }

                            return false;
                        }

                        // check if it is for this version.
                        if ( m_CompareVersion && !CheckVersions(m_FileVersion, fileVersion ) )
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(m_FullFileName);
                            Error = new Exception("The version of file '" + fi.Name + "' (" + fileVersion + " )\r\ndoes not belong to this application version (" + m_FileVersion.ToString() + ")");
                            xreader.Close();
                            xmlDoc = null;

                            if ( GenerateIfNotExists )
                            {
                                if ( Data == null )
                                    Data = new T();

                                return SaveData();
                            }

                            return false;
                        }
                        
                        // A file without a Data element leaves result false and sets no Error.
                        XmlNode dataNode = xmlDoc.SelectSingleNode("/XmlDataManagerFile/Data");
                        if (dataNode != null)
                        {
                            // The parser reports through ref m_Error, which bypasses the Error
                            // setter, so the message is raised here explicitly. Data is replaced
                            // by the out value whatever the result.
                            result = Base.TryParseXmlStringToObject<T>(dataNode.InnerXml, out Data, ref m_Error);
                            if ( !result )
                                OnMessage(m_Error);
                        }
                        
                        // close the documents
                        xreader.Close();
                        xmlDoc = null;
                    }
                }
                catch (Exception ex) 
                {
                    // Read and XML failures end here: setting Error raises Message, and false is
                    // returned.
                    Error = ex;
                }
            }
            else
            {
                if (GenerateIfNotExists)
                {
                    if (Data == null)
                        Data = new T();
                    
                    return SaveData();
                }
                
                Error = new Exception("No file to load!");
                return false;
            }

            return result;
        }

        public bool SaveData( string FullFileName )
        {
            // An empty name is rejected, and the stored file name is kept.
            if ( !String.IsNullOrEmpty(FullFileName) ) 
            {
                m_FullFileName = FullFileName;
                return SaveData(false);
            }
            
            Error = new Exception("Empty file name!");
            return false;
        }

        public bool SaveData()
        {
            return SaveData(false);
        }

        private bool SaveData(bool IsAutoSave)
        {
            bool    result = false;

            // Nothing is written when Data is null, and Error is left unchanged.
            if ( Data == null )
                return result;
            
            if (String.IsNullOrEmpty(m_FileTitle))
                AutoSetTitle();
            
            if (String.IsNullOrEmpty(m_FullFileName))
                AutoSetFileName();
            
            try
            {
                using (XmlTextWriter xwriter = new XmlTextWriter(m_FullFileName, Encoding.UTF8))
                {
                    xwriter.Formatting = Formatting.Indented;
                    // The true argument writes standalone="yes" in the XML declaration; the
                    // comment is written even when m_FileComment is empty.
                    xwriter.WriteStartDocument(true);

                    // write comment
                    xwriter.WriteComment(m_FileComment);

                    xwriter.WriteStartElement("XmlDataManagerFile");
                    xwriter.WriteAttributeString("Title", m_FileTitle);
                    xwriter.WriteAttributeString("Version", m_FileVersion.ToString() );

                    xwriter.WriteStartElement("Data");
                    // Serialization problems come back through ref m_Error rather than as an
                    // exception, so success is judged by m_Error after writing.
                    Base.TryWriteObjectToXmlTxtWriter(xwriter, Data, ref m_Error);
                    xwriter.WriteEndElement();

                    xwriter.WriteEndElement();
                    
                    xwriter.Flush();
                    xwriter.Close();

                    // The file is written and closed either way. The result is true only if
                    // m_Error is null here; otherwise the error is raised explicitly, because the
                    // ref path bypassed the setter.
                    if (m_Error == null)
                        result = true;
                    else
                        OnMessage(m_Error);
                }
            }
            catch (Exception e)
            {
                Error = e;
            }
            
            return result;
        }
    }
}
