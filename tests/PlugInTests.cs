/*
 * Defines a test plug-in interface with two plug-ins and checks that XmlPlugInDataManager finds
 * them in the test assembly, saves each under its Name and loads them back. FirstPlugInData reads
 * its Value from a node's inner text, fails on "broken", writes Value as text and builds its
 * default from Name. SecondPlugInData changes only that name. Each test builds its managers
 * through Manager, so all of them use version 1.0.0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Jalvanor.JalvaNor.Framework.DataTypes;
using Jalvanor.JalvaNor.Framework.ToolBox;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    /// <summary>The plug-in data interface of a program, and two of its plug-ins.</summary>
    public interface ITestPlugInData : IXmlPlugInData
    {
        string Value { get; set; }
        /// <summary>
        /// There is no setter on the interface; the tests read it to see that the manager called
        /// Initialize after loading.
        /// </summary>
        bool Initialized { get; }
    }

    public class FirstPlugInData : ITestPlugInData
    {
        public virtual string Name { get { return "First"; } }
        public string Value { get; set; }
        public bool Initialized { get; private set; }

        /// <summary>
        /// On "broken" this returns false with Error set and leaves Value unchanged, which the
        /// second test uses to force a default.
        /// </summary>
        public bool TryReadXml(XmlNode DataNode, ref Exception Error)
        {
            if (DataNode.InnerText == "broken")
            {
                Error = new Exception("broken");
                return false;
            }
            this.Value = DataNode.InnerText;
            return true;
        }

        public bool TryWriteXml(XmlTextWriter XmlTxtWriter, ref Exception Error)
        {
            XmlTxtWriter.WriteString(this.Value);
            return true;
        }

        /// <summary>
        /// Name is virtual, so for a SecondPlugInData this gives "default of Second".
        /// </summary>
        public void SetDefault() { this.Value = "default of " + this.Name; }
        public void Initialize() { this.Initialized = true; }
    }

    public class SecondPlugInData : FirstPlugInData
    {
        public override string Name { get { return "Second"; } }
    }

    public class XmlPlugInDataManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temp folder, and
        /// Dispose deletes it.
        /// </summary>
        private string m_File = Path.Combine(TestHelpers.NewTempFolder(), "plugins.confxml");

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(this.m_File), true);
        }

        private XmlPlugInDataManager<ITestPlugInData> Manager()
        {
            // The assembly list holds only the test assembly, where both plug-in classes live.
            XmlPlugInDataManager<ITestPlugInData> manager = new XmlPlugInDataManager<ITestPlugInData>(this, new List<Assembly> { typeof(FirstPlugInData).Assembly });
            manager.FileVersion = new JalvanorVersion(1, 0, 0);
            return manager;
        }

        [Fact]
        public void SavesEachPlugInUnderItsNameAndLoadsThemBack()
        {
            XmlPlugInDataManager<ITestPlugInData> writer = this.Manager();
            // The test expects saving to fail before DefaultData has filled the plug-ins.
            Assert.False(writer.SaveData(this.m_File));
            writer.DefaultData();
            Assert.Equal("default of First", writer.GetPlugInData("First").Value);
            writer.GetPlugInData("First").Value = "one";
            writer.GetPlugInData<SecondPlugInData>("Second").Value = "two";
            Assert.True(writer.SaveData(this.m_File));

            XmlDocument saved = new XmlDocument();
            saved.Load(this.m_File);
            // Expected layout: root XmlPlugInDataManagerFile, then Data, then one element per
            // plug-in Name.
            Assert.Equal("one", saved.SelectSingleNode("/XmlPlugInDataManagerFile/Data/First").InnerText);

            XmlPlugInDataManager<ITestPlugInData> reader = this.Manager();
            Assert.True(reader.LoadData(this.m_File, false));
            Assert.Equal("one", reader.GetPlugInData("First").Value);
            Assert.Equal("two", reader.GetPlugInData<SecondPlugInData>("Second").Value);
            Assert.True(reader.GetPlugInData("Second").Initialized);
            Assert.Null(reader.GetPlugInData("Third"));
            // An unknown name gives null, and so does asking for "First" as SecondPlugInData,
            // because FirstPlugInData is not a SecondPlugInData.
            Assert.Null(reader.GetPlugInData<SecondPlugInData>("First"));

            // After a failed load, the defaults are saved without the old error.
            XmlPlugInDataManager<ITestPlugInData> other = this.Manager();
            other.FileTitle = "Other";
            // Only the title differs from the saved file, and that alone is expected to make the
            // load fail.
            Assert.False(other.LoadData(this.m_File, false));
            other.DefaultData();
            Assert.True(other.SaveData(this.m_File));
        }

        [Fact]
        public void MissingOrUnreadableNodesGetTheirDefaults()
        {
            // Title and Version match what these managers accept. First has no node, and Second's
            // node holds the text its reader rejects.
            File.WriteAllText(this.m_File, "<XmlPlugInDataManagerFile Title=\"Jalvanor.JalvaNor.Framework.Tests_Data\" Version=\"1.0.0\">"
                + "<Data><Second>broken</Second></Data></XmlPlugInDataManagerFile>");
            XmlPlugInDataManager<ITestPlugInData> reader = this.Manager();

            // The load still succeeds. Both plug-ins fall back to their defaults and are
            // initialized.
            Assert.True(reader.LoadData(this.m_File, false));

            Assert.Equal("default of First", reader.GetPlugInData("First").Value);
            Assert.Equal("default of Second", reader.GetPlugInData("Second").Value);
            Assert.True(reader.GetPlugInData("First").Initialized);
        }
    }
}
