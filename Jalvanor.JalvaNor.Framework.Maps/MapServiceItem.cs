using System;
using System.IO;
using System.Text;

namespace Jalvanor.JalvaNor.Framework.Maps
{
    /// <summary>
    /// Base map service that provides map services for the tiled cache map.
    /// </summary>
    [Serializable]
    public class MapServiceItem
    {
        public MapServiceItem()
        {
        }

        public MapServiceItem(string Name, string URL, bool IsBaseService, int TilesPerServer,
                                int MinimumZoomValue, int MaximumZoomValue, string Copyright)
        {
            m_Name = Name;
            m_URL = URL;
            m_IsBaseService = IsBaseService;
            m_TilesPerServer = TilesPerServer;
            m_MinimumZoomValue = MinimumZoomValue;
            m_MaximumZoomValue = MaximumZoomValue;
            m_Copyright = Copyright;
        }

        public MapServiceItem(MapServiceItem ObjectToCopy)
        {
            m_Name = ObjectToCopy.Name;
            m_URL = ObjectToCopy.URL;
            m_IsBaseService = ObjectToCopy.IsBaseService;
            m_TilesPerServer = ObjectToCopy.TilesPerServer;
            m_MinimumZoomValue = ObjectToCopy.MinimumZoomValue;
            m_MaximumZoomValue = ObjectToCopy.MaximumZoomValue;
            m_Copyright = ObjectToCopy.Copyright;
        }


        /// <summary>
        /// Get/Set Name.
        /// </summary>
        private string m_Name = String.Empty;
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    m_Name = String.Empty;
                else
                    m_Name = value.Trim();
            }
        }

        /// <summary>
        /// Get/Set base service URL.
        /// </summary>
        private string m_URL = String.Empty;
        public string URL
        {
            get { return m_URL; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    m_URL = String.Empty;
                else
                    m_URL = value.Trim();
            }
        }

        /// <summary>
        /// Get/Set service is base service in contrast to service's providing only web canvas
        /// </summary>
        private bool m_IsBaseService = false;
        public bool IsBaseService
        {
            get { return m_IsBaseService; }
            set { m_IsBaseService = value; }
        }

        /// <summary>
        /// Get/Set number of tiles per server.
        /// </summary>
        private int m_TilesPerServer = 1;
        public int TilesPerServer
        {
            get { return m_TilesPerServer; }
            set { m_TilesPerServer = value; }
        }

        /// <summary>
        /// Get/Set minimum zoom value supported by the service
        /// </summary>
        private int m_MinimumZoomValue = 0;
        public int MinimumZoomValue
        {
            get { return m_MinimumZoomValue; }
            set { m_MinimumZoomValue = value; }
        }

        /// <summary>
        /// Get/Set maximum zoom value supported by the service
        /// </summary>
        private int m_MaximumZoomValue = 18;
        public int MaximumZoomValue
        {
            get { return m_MaximumZoomValue; }
            set { m_MaximumZoomValue = value; }
        }

        /// <summary>
        /// Get/Set service copyright
        /// </summary>
        private string m_Copyright = String.Empty;
        public string Copyright
        {
            get { return m_Copyright; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    m_Copyright = String.Empty;
                else
                    m_Copyright = value.Trim();
            }
        }

        /// <summary>
        /// Generates copyright file in given destination.
        /// </summary>
        /// <param name="DestinationDir">Destination where file is to create.</param>
        /// <param name="DefaultText">Default copyright text to be used if no <code>Copyright</code> is set.</param>
        /// <returns>True if file is created.</returns>
        public bool GenerateCopyrightFile(String DestinationDir, String DefaultText)
        {
            bool created = false;

            try
            {
                DirectoryInfo destinationDir = new DirectoryInfo(DestinationDir);

                created = GenerateCopyrightFile(destinationDir, DefaultText);

            }
            catch (Exception)
            {
                created = false;
            }

            return created;
        }

        /// <summary>
        /// Generates copyright file in given destination.
        /// </summary>
        /// <param name="DestinationDir">Destination where file is to create.</param>
        /// <param name="DefaultText">Default copyright text to be used if no <code>Copyright</code> is set.</param>
        /// <returns>True if file is created.</returns>
        public bool GenerateCopyrightFile(DirectoryInfo DestinationDir, String DefaultText)
        {
            bool success = false;
            string text = DefaultText;

            try
            {
                if (!DestinationDir.Exists)
                    DestinationDir.Create();

                TextWriter writer = new StreamWriter(DestinationDir.FullName + Path.DirectorySeparatorChar + "Copyright.txt", false, Encoding.Default);

                try
                {
                    if (!String.IsNullOrEmpty(this.Copyright))
                    {
                        text = this.Copyright.Replace("\r", "").Replace("\\n", "\n");

                        string[] parts = text.Split(new Char[] { '\n' });

                        if (parts.Length > 0)
                        {
                            text = parts[0];

                            if (parts.Length > 1)
                            {
                                text += "\\n";
                                for (int i = 1; i < parts.Length; i++)
                                {
                                    if (i > 1) { text += " "; }
                                    text += parts[i];
                                }
                            }
                        }
                    }

                    writer.Write(text);
                }
                finally
                {
                    if (writer != null)
                        writer.Dispose();
                }

                success = true;

            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }


        /// <summary>
        /// Overrides ToString, that is used by combo boxes to show this service.
        /// </summary>
        public override string ToString()
        {
            return m_Name;
        }

    }



}
