/*
 * Stores a set of plug-in data objects in one XML file, one object per public non-abstract type in
 * the given assemblies that implements InterfaceClass. InstantiatePlugInData rebuilds m_DataList
 * by reflection. LoadData then lets each object read its own child of the Data element, named
 * after the object's Name, and SaveData writes them back the same way under a root
 * XmlPlugInDataManagerFile element with Title and Version attributes. Title and version checks,
 * automatic naming and error reporting follow the base class. With GenerateIfNotExists, a missing
 * or rejected file yields default objects in memory without writing a file.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Reflection;
using Jalvanor.JalvaNor.Framework.DataTypes;
using System.Xml;

namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    [Serializable]
    public class XmlPlugInDataManager <InterfaceClass> : XmlDataManagerBase
        where InterfaceClass : IXmlPlugInData
    {
        // Data Members
        private List<InterfaceClass>    m_DataList = new List<InterfaceClass>();
        private List<Assembly>          m_Assemblies = null;
        /// <summary>
        /// Matched by full name against the interfaces of each scanned type.
        /// </summary>
        private Type                    m_InterfaceType = null;

        // Events
        public event EventHandler DataChangedManual = null;

        // Methods
        public XmlPlugInDataManager(object Parent, List<Assembly> Assemblies)
        {
            m_Parent = Parent;
            m_Assemblies = Assemblies;            
            m_InterfaceType = typeof(InterfaceClass) ;
        }

        /// <summary>
        /// Rebuilds the list with every object set to defaults and initialized. Nothing is
        /// returned, so an empty list shows only through later lookups returning nothing or a false
        /// SaveData.
        /// </summary>
        public override void DefaultData()
        {
            InstantiatePlugInData( true );
        }

        /// <summary>
        /// Raises DataChangedManual for its subscribers; nothing in this class calls it itself.
        /// </summary>
        public void OnDataChangedManual()
        {
            if ( DataChangedManual != null ) 
                DataChangedManual(this, new EventArgs());
        }
        
        public bool LoadData(string FullFileName, bool GenerateIfNotExists )
        {
            m_FullFileName = FullFileName;
            return LoadData(GenerateIfNotExists);
        }

        public bool LoadData(bool GenerateIfNotExists)
        {
            bool result = false;
            XmlDocument xmlDoc = null;
            string fileTitle;
            string fileVersion;

            if (String.IsNullOrEmpty(m_FileTitle))
                AutoSetTitle();

            if (String.IsNullOrEmpty(m_FullFileName))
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
                        if (m_CompareTitle && fileTitle != FileTitle)
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(m_FullFileName);
                            Error = new Exception("The file: \r\n " + fi.Name + " (" + fileTitle + ")\r\ndoes not belong to this application (" + FileTitle + ")");
                            xreader.Close();
                            xmlDoc = null;

                            // Nothing is saved here; the default objects live only in memory until
                            // SaveData is called.
                            if (GenerateIfNotExists)
                                return InstantiatePlugInData(true);

                            return false;
                        }

                        // check if it is for this version.
                        if (m_CompareVersion && !CheckVersions(m_FileVersion, fileVersion))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(m_FullFileName);
                            Error = new Exception("The version of file '" + fi.Name + "' (" + fileVersion + " )\r\ndoes not belong to this application version (" + m_FileVersion.ToString() + ")");
                            xreader.Close();
                            xmlDoc = null;

                            if (GenerateIfNotExists)
                                return InstantiatePlugInData(true);

                            return false;
                        }

                        XmlNode dataNode = xmlDoc.SelectSingleNode("/XmlPlugInDataManagerFile/Data");
                        // Instances are created without defaults because each one is filled from
                        // the file below. If the Data element is missing, the list is not rebuilt;
                        // if no plug-in type is found, result also stays false.
                        if (dataNode != null && InstantiatePlugInData(false))
                        {
                            XmlNode data = null;

                            // For each item, a missing element or a failed read falls back to
                            // SetDefault, and Initialize runs in every case. Example: with items A
                            // and B and a file holding only A, A is read, B is defaulted, and the
                            // result is true.
                            foreach (InterfaceClass item in m_DataList)
                            {
                                data = dataNode.SelectSingleNode(item.Name);
                                if (data != null)
                                {
                                    // A read failure is only left in m_Error; no Message is raised
                                    // and the result is not changed.
                                    if (!item.TryReadXml(data, ref m_Error))
                                        item.SetDefault();
                                }
                                else
                                    item.SetDefault();

                                item.Initialize();
                            }

                            result = true;
                        }

                        // close the documents
                        xreader.Close();
                        xmlDoc = null;
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            else
            {
                // Without a file, the result is whether any plug-in type was found.
                if (GenerateIfNotExists)
                    return InstantiatePlugInData(true);
                
                Error = new Exception("No file to load!");
                return false;
            }

            return result;
        }

        public bool SaveData( string FullFileName )
        {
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

        public InterfaceClass GetPlugInData( string Name )
        {
            // Returns the first item whose Name equals the given name, or the default value when
            // none matches.
            return m_DataList.Find(delegate(InterfaceClass IC) { return IC.Name.Equals(Name); });
        }

        /// <summary>
        /// Same lookup, but the match is cast with "as", so a match of another type also returns
        /// null; exceptions are swallowed and give null.
        /// </summary>
        public T GetPlugInData<T>( string Name )
            where T : class, InterfaceClass
        {
            T result = default(T);

            try
            {
                InterfaceClass p_IC = m_DataList.Find(delegate(InterfaceClass IC) { return IC.Name.Equals(Name); });
                if (p_IC != null)
                    result = p_IC as T;
            }
            catch (Exception) { }

            return result;
        }


        // Inner Methods
        private bool InstantiatePlugInData(bool InitializeDefault)
        {
            m_DataList.Clear();

            // Every public non-abstract type implementing the interface gets one instance through
            // its parameterless constructor. Types that fail to instantiate are skipped without
            // error.
            foreach (Assembly a in m_Assemblies)
            {
                foreach (Type type in a.GetTypes())
                {
                    if (type.IsPublic && !type.IsAbstract)
                    {
                        // The interface is looked up by full name with ignoreCase set to true.
                        if (type.GetInterface(m_InterfaceType.FullName, true) != null)
                        {
                            try
                            {
                                InterfaceClass p_IC = (InterfaceClass)Activator.CreateInstance(a.GetType(type.ToString()));
                                if (p_IC == null) continue;

                                // Initialize default member values.
                                if (InitializeDefault)
                                {
                                    p_IC.SetDefault();
                                    p_IC.Initialize();
                                }

                                m_DataList.Add(p_IC);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }

            // True when at least one instance was created.
            return m_DataList.Count > 0;
        }

        private bool SaveData(bool IsAutoSave)
        {
            bool result = false;

            // With no items, nothing is written and Error is unchanged.
            if (m_DataList.Count == 0) return result;

            if (String.IsNullOrEmpty(m_FileTitle))
                AutoSetTitle();

            if (String.IsNullOrEmpty(m_FullFileName))
                AutoSetFileName();

            // Clearing first means that m_Error after writing reflects only this save.
            ClearError();
            try
            {
                using (XmlTextWriter xwriter = new XmlTextWriter(m_FullFileName, Encoding.UTF8))
                {
                    xwriter.Formatting = Formatting.Indented;
                    xwriter.WriteStartDocument(true);

                    // write comment
                    xwriter.WriteComment(m_FileComment);

                    xwriter.WriteStartElement("XmlPlugInDataManagerFile");
                    xwriter.WriteAttributeString("Title", m_FileTitle);
                    xwriter.WriteAttributeString("Version", m_FileVersion.ToString());

                    xwriter.WriteStartElement("Data");
                    foreach (InterfaceClass item in m_DataList)
                    {
                        // LoadData finds each item again by this element name.
                        xwriter.WriteStartElement(item.Name);
                        // Write errors come back through ref m_Error, so the result is judged by
                        // m_Error after the loop and the error is raised explicitly.
                        item.TryWriteXml(xwriter, ref m_Error);
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();

                    xwriter.WriteEndElement();

                    xwriter.Flush();
                    xwriter.Close();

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
