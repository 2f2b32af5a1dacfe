/*
 * Translates UI text through one lazily created shared instance that keeps two key-to-text tables.
 * One table holds the default language, read from embedded resources of the registered assemblies.
 * The other holds the selected language, read from .lng files in the subdirectories of the
 * executable's folder. SetAssemblyList must run first so the default texts exist; SetLanguage then
 * fills the second table and raises LanguageChanged. Lookups join container name and key with a
 * dot and prefer non-empty selected-language text, then default-language text, then the caller's
 * DefaultText.
 */
#region Imported Namespaces

using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
#endregion

namespace Jalvanor.JalvaNor.Framework.LanguageSupport
{

    public class LanguageManager
    {
        #region Constants

        public const String DefaultLanguageName = "English";
        public const string LanguageFileExtension = ".lng";
        public const String DefaultLanguageFileName = DefaultLanguageName + LanguageFileExtension;

        #endregion --> End of "Constants"

        #region Private Members

        /// <summary>
        /// Decides which table FindItem consults; it leaves the default name only after a language
        /// file has been parsed.
        /// </summary>
        private string m_CurrentLanguage = DefaultLanguageName;

        /// <summary>
        /// Created on first read of Instance; every static entry point goes through that property.
        /// </summary>
        private static LanguageManager m_Instance = null;

        /// <summary>
        /// Replaced as a whole by SetAssemblyListBase, which stores the caller's list reference
        /// rather than a copy.
        /// </summary>
        private List<Assembly> m_Assemblies = new List<Assembly>();

        private Dictionary<String, String> m_DefaultItems = new Dictionary<String, String>();    // all Items of DefaultLanguage
        private Dictionary<String, String> m_VariableItems = new Dictionary<String, String>();   // all Items of current language

        #endregion

        #region Events

        /// <summary>
        /// Raised with the shared instance as sender whenever SetLanguageBase gets past its
        /// same-name check, whether or not loading succeeded.
        /// </summary>
        public static event EventHandler LanguageChanged;

        #endregion

        #region Constructor

        private LanguageManager()
        {
        }

        #endregion

        #region Properties

        public static String CurrentLanguage
        {
            get { return Instance.m_CurrentLanguage; }
        }
        internal static LanguageManager Instance
        {
            get
            {
                if (m_Instance == null) 
                    m_Instance = new LanguageManager();
                return m_Instance;
            }
        }  
        #endregion

        #region Private Methods

        /// <summary>
        /// Under the default language, a key found with empty text still returns true. Under any
        /// other language, empty or missing text falls back to the default table. For example,
        /// "Main.btnOk" mapped to "" in the selected table and "OK" in the default table yields
        /// "OK" and true.
        /// </summary>
        internal bool FindItem(String Key, out string Item)
        {
            bool res = false;
            Item = string.Empty;

            if (m_CurrentLanguage.Equals(DefaultLanguageName))
            {
                if (m_DefaultItems.ContainsKey(Key))
                {
                    Item = m_DefaultItems[Key];
                    res = true;
                }
            }
            else
            {
                if (m_VariableItems.ContainsKey(Key))
                {
                    Item = m_VariableItems[Key];
                    res = !String.IsNullOrEmpty(Item);
                }
                if (!res)
                {
                    if (m_DefaultItems.ContainsKey(Key))
                    {
                        Item = m_DefaultItems[Key];
                        res = true;
                    }
                }
            }

            return res;
        }

        #endregion

        #region Public Methods

        public static void SetAssemblyList(List<Assembly> Assemblies)
        {
            Instance.SetAssemblyListBase(Assemblies);
        }
        internal void SetAssemblyListBase(List<Assembly> Assemblies)
        {
            m_Assemblies = Assemblies;
            ScanDefaultItems();
        }

        /// <summary>
        /// Version and Comment are accepted but not passed on.
        /// </summary>
        public static string GetItem(String ContainerName, String Key, String DefaultText, string Version, string Comment)
        {
            return Instance.GetItemBase(ContainerName, Key, DefaultText);
        }
        internal string GetItemBase(String ContainerName, String Key, String DefaultText)
        {
            String res;
            try
            {
                FindItem(ContainerName + "." + Key, out res);
                // This also covers a key that exists with empty text under the default language.
                if (String.IsNullOrEmpty(res))             //if the ID was not found
                {
                    // The two-character sequence backslash-r is dropped and backslash-n becomes CR
                    // LF, so "A\\r\\nB" becomes "A", CR LF, "B".
                    res = DefaultText.Replace("\\r", "").Replace("\\n", "\r\n");
                }
            }
            catch (Exception ex)
            {
                res = DefaultText.Replace("\\r", "").Replace("\\n", "\r\n");
            }

            return res;
        }

        public static bool SetControlText(String ContainerName, Object Cntr, 
            String DefaultText, string Version, string Comment)
        {
            return Instance.SetControlTextBase(ContainerName, Cntr, DefaultText);
        }
        /// <summary>
        /// Reads Name and writes Text by reflection, so any object with those string properties
        /// works. It returns true only when a stored translation was applied. Writing the default
        /// text returns false, and any exception, such as a missing property, is swallowed and also
        /// returns false.
        /// </summary>
        internal bool SetControlTextBase(String ContainerName, Object Cntr, String DefaultText)
        {
            bool res = false;
            try
            {
                Type type = Cntr.GetType();
                String sItem;

                System.Reflection.PropertyInfo propInfoName = type.GetProperty("Name");
                String sName = (String)propInfoName.GetValue(Cntr, null);

                // With container "MainForm" and name "btnOk" the key becomes "MainForm.btnOk"; a
                // container already containing "btnOk" anywhere as a substring is left unchanged.
                String sContainerName = ContainerName;
                
                //if the Controlname doesn't appear in the Containername, add it to the string
                if (!sContainerName.Contains(sName)) { sContainerName += "." + sName; }

                System.Reflection.PropertyInfo propInfo = type.GetProperty("Text");
                if (FindItem(sContainerName, out sItem))
                {
                    propInfo.SetValue(Cntr, sItem, null);
                    res = true;
                }
                else
                {
                    DefaultText = DefaultText.Replace("\\r", "").Replace("\\n", "\r\n");
                    propInfo.SetValue(Cntr, DefaultText, null);
                }
            }
            catch (Exception ex)
            {
            }
            return res;
        }

        public static bool SetLanguage(String LanguageName)
        {
            return Instance.SetLanguageBase(LanguageName);
        }
        /// <summary>
        /// Asking again for the already active language returns false and raises no event.
        /// </summary>
        internal bool SetLanguageBase(String LanguageName)
        {
            bool res = false;

            if (m_CurrentLanguage.Equals(LanguageName)) { return false; }
            m_VariableItems.Clear();

            // Resetting to the default first means a failed load leaves the default language
            // active instead of an empty table.
            m_CurrentLanguage = DefaultLanguageName;

            //read variable items
            // Get the directory of the executable.
            FileInfo fi = new FileInfo(Application.ExecutablePath);
            if (fi.Exists) {
            // Only direct subdirectories are searched, not the executable's folder itself.
            foreach(var di in fi.Directory.GetDirectories())
            {
            foreach (FileInfo fiLang in di.GetFiles())
            {
                try
                {
                    // Both comparisons are case-sensitive, so "German.LNG" or "german.lng" would
                    // not match "German".
                    if (fiLang.Extension.Equals(LanguageFileExtension) &&
                        fiLang.Name.Replace(fiLang.Extension, "").Equals(LanguageName))
                    {
                        using (Stream stream = fiLang.OpenRead())
                        {
                            // Matching files from several subdirectories are merged; because
                            // ParseFileToItems skips existing keys, the first file read wins.
                            res |= ParseFileToItems(stream, ref m_VariableItems);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            }
            // Requesting "English" while another language is active only succeeds if an
            // English.lng file exists in a subdirectory.
            if (res) { m_CurrentLanguage = LanguageName; }
            }
            OnLanguageChanged();

            return res;
        }

        public static List<String> GetLanguageList()
        {
                return Instance.GetLanguageListBase();
        }
        internal List<String> GetLanguageListBase()
        {
            // The default name always comes first; other names follow in directory enumeration
            // order, each listed once.
            List<String> sItems = new List<string>();

            sItems.Add(DefaultLanguageName);

            string sFileName = String.Empty;
            // Get the directory of the executable.
            FileInfo fi = new FileInfo(Application.ExecutablePath);
            if (fi.Exists) {
            foreach(var di in fi.Directory.GetDirectories())
            {
            foreach (FileInfo fiLang in di.GetFiles())
            {
                if (fiLang.Extension.Equals(LanguageFileExtension))
                {
                    sFileName = fiLang.Name.Replace(fiLang.Extension, "");
                    if (!sItems.Contains(sFileName)) { sItems.Add(sFileName); }
                }
            }
            }
            }

            return sItems;
        }  
        #endregion
        
        #region Helper Methods

        private void OnLanguageChanged()
        {
            if (LanguageChanged != null) { LanguageChanged(this, new EventArgs()); }
        }

        /// <summary>
        /// Despite its name, bLangFileFound records failure: it becomes true when no resource name
        /// has been found yet or a parse fails. The method returns its negation, which
        /// SetAssemblyListBase ignores. Earlier assemblies win on duplicate keys, and exceptions
        /// per assembly are swallowed.
        /// </summary>
        private bool ScanDefaultItems()
        {
            bool bError = true;
            bool bLangFileFound = false;

            String sFileName = String.Empty;
            m_DefaultItems.Clear();
            foreach (Assembly asm in this.m_Assemblies)
            {
                try
                {
                    // scan resources for DefaultLanguage file
                    String[] sRes = asm.GetManifestResourceNames();
                    foreach(String sT in sRes)
                    {
                        // Matching by substring lets the resource name carry the assembly's
                        // namespace prefix in front of "English.lng".
                        if (sT.Contains(DefaultLanguageFileName))
                        {
                            sFileName = sT;
                            break;
                        }
                    }

                    if (!String.IsNullOrEmpty(sFileName))
                    {
                        using (Stream stream = asm.GetManifestResourceStream(sFileName))
                        {
                            bLangFileFound |= !ParseFileToItems(stream, ref m_DefaultItems);
                        }
                    }
                    else bLangFileFound |= bError;
                }
                catch
                {
                }
            }
            return !bLangFileFound;
        }

        /// <summary>
        /// Expects a seekable UTF-16 stream; a non-seekable one throws at Seek and returns false.
        /// Items added before a failure stay in the table. Disposing the reader also closes the
        /// caller's stream.
        /// </summary>
        private bool ParseFileToItems(Stream stream, ref Dictionary<String, String> dictItems)
        {
            bool res = false;

            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(stream, Encoding.Unicode))
                {
                    if (reader != null)
                    {
                        String sLine = String.Empty;
                        String sResult = String.Empty;
                        String sKey = String.Empty;

                        char[] delimiter = new char[]{ '\t' };
                        
                        // For an empty file this reads null, the loop never runs, and the method
                        // still returns true with no items.
                        sLine = reader.ReadLine();      // skip the header
                        while ((sLine = reader.ReadLine()) != null)
                        {
                            // scan line for key, value and text
                            String[] sItems = sLine.Split(delimiter);

                            // A line "Main.btnOk\tOK\tnote" gives key "Main.btnOk" and text "OK";
                            // third and later fields are ignored, and lines without a tab are
                            // skipped.
                            if (sItems.Length >= 2)
                            {
                                sKey = sItems[0];
                                sResult = sItems[1];
                                // Unlike GetItemBase, this does not strip backslash-r, so "A\\nB"
                                // becomes "A", CR LF, "B" but "\\r" stays literal.
                                sResult = sResult.Replace("\\n", "\r\n");

                                //take Key and text
                                if (!String.IsNullOrEmpty(sKey) && !dictItems.ContainsKey(sKey))
                                {
                                    dictItems.Add(sKey, sResult);
                                }
                            }
                        }
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return res;
        }
        #endregion


    }
}
