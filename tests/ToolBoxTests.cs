/*
 * Tests the static Base helpers: text for units, frequencies, lengths, bytes and times, CSV-style
 * splitting, table text, XML serialization and folder checks. Also tests the two moving averages
 * and XmlDataManager saving and loading with title and version checks. All numbers are parsed and
 * formatted with the invariant format, so "." is the decimal separator on any machine.
 * XmlDataManagerTests uses a fresh temp folder per test, deletes it in Dispose and collects the
 * text of each Message event so tests can check what was reported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Jalvanor.JalvaNor.Framework.DataTypes;
using Jalvanor.JalvaNor.Framework.ToolBox;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    public class UnitTextTests
    {
        /// <summary>
        /// Invariant culture keeps expected strings such as "2.5 MHz" the same on every machine.
        /// </summary>
        private static readonly NumberFormatInfo Nfi = NumberFormatInfo.InvariantInfo;

        [Fact]
        public void HertzMetersAndBytes()
        {
            double value;
            Assert.True(Base.TryParseHzToDouble("2.5 MHz", Nfi, out value));
            Assert.Equal(2.5e6, value);
            Assert.True(Base.TryParseHzToDouble("440Hz", Nfi, out value));
            Assert.Equal(440, value);
            Assert.False(Base.TryParseHzToDouble("fast", Nfi, out value));
            // A failed parse also leaves the out value at 0.
            Assert.Equal(0, value);

            string text;
            Assert.True(Base.TryParseDoubleToHz(2.5e9, Nfi, false, out text));
            Assert.Equal("2.5 GHz", text);
            Assert.True(Base.TryParseDoubleToHz(440, Nfi, false, out text));
            Assert.Equal("440 Hz", text);
            // With the flag true, fraction digits are grouped in threes with spaces: 1234567 Hz
            // gives "1.234 567 MHz". With it false, 2.5e9 gives plain "2.5 GHz".
            Assert.True(Base.TryParseDoubleToHz(433920000, Nfi, true, out text));
            Assert.Equal("433.92 MHz", text);
            Assert.True(Base.TryParseDoubleToHz(1234567, Nfi, true, out text));
            Assert.Equal("1.234 567 MHz", text);
            Assert.True(Base.TryParseDoubleToHz(12345678.9, Nfi, true, out text));
            Assert.Equal("12.345 678 9 MHz", text);
            Assert.True(Base.TryParseDoubleToHz(0.5, Nfi, false, out text));
            Assert.Equal("0.5 Hz", text);
            Assert.True(Base.TryParseDoubleToHz(0, Nfi, false, out text));
            Assert.Equal("0 Hz", text);

            Assert.True(Base.TryParseMeterToDouble("1.5 km", Nfi, out value));
            Assert.Equal(1500, value);
            Assert.True(Base.TryParseMeterToDouble("250m", Nfi, out value));
            Assert.Equal(250, value);
            Assert.False(Base.TryParseMeterToDouble("far", Nfi, out value));
            // The third argument sets the decimals: 1 gives "1.5 km", and 0 rounds 250.4 to "250
            // m".
            Assert.True(Base.TryParseDoubleToMeter(1500, Nfi, 1, out text));
            Assert.Equal("1.5 km", text);
            Assert.True(Base.TryParseDoubleToMeter(250.4, Nfi, 0, out text));
            Assert.Equal("250 m", text);

            // Bytes scale by 1024 with two decimals: 1536 / 1024 = 1.5 gives "1.50 KB", and 3 <<
            // 30 = 3 × 2^30 gives "3.00 GB".
            Assert.True(Base.TryParseLongToXByte(1536, Nfi, out text));
            Assert.Equal("1.50 KB", text);
            Assert.True(Base.TryParseLongToXByte(3L << 30, Nfi, out text));
            Assert.Equal("3.00 GB", text);
            Assert.True(Base.TryParseLongToXByte(0, Nfi, out text));
            Assert.Equal("0.00 Byte", text);
        }

        [Fact]
        public void UnitPrefixesBothWays()
        {
            double value;
            Assert.True(Base.TryParseUnitToDouble("4.7µF", "F", Nfi, out value));
            // The µ prefix scales by 1e-6. The check uses 12 decimals because 4.7e-6 is not exact
            // in binary floating point.
            Assert.Equal(4.7e-6, value, 12);
            // Under the invariant format the comma is read as a group separator, so "1,200 V" is
            // 1200.
            Assert.True(Base.TryParseUnitToDouble("1,200 V", "V", Nfi, out value));
            Assert.Equal(1200, value);
            Assert.True(Base.TryParseUnitToDouble("3k", "", Nfi, out value));
            Assert.Equal(3000, value);
            Assert.True(Base.TryParseUnitToDouble("12", "A", Nfi, out value));
            Assert.Equal(12, value);

            string text;
            // The first flag forces two decimals ("2.50 MW"). The second groups fraction digits
            // with commas ("1.234,567,8  V"). Where no prefix applies, the expected text has two
            // spaces before the unit.
            Assert.True(Base.TryParseDoubleToUnit(0.0047, "", "F", Nfi, false, false, out text));
            Assert.Equal("4.7 mF", text);
            Assert.True(Base.TryParseDoubleToUnit(2.5e6, "", "W", Nfi, true, false, out text));
            Assert.Equal("2.50 MW", text);
            Assert.True(Base.TryParseDoubleToUnit(1.2345678, "", "V", Nfi, false, true, out text));
            Assert.Equal("1.234,567,8  V", text);
            Assert.True(Base.TryParseDoubleToUnit(0, "", "V", Nfi, false, false, out text));
            Assert.Equal("0  V", text);
            Assert.True(Base.TryParseDoubleToUnit(-0.005, "", "V", Nfi, false, false, out text));
            Assert.Equal("-5 mV", text);

            // The pair for 25000 holds prefix "k". Formatting 2500 with it gives "2.5", scaled to
            // kilo with no prefix or unit added.
            KeyValuePair<string, double> unit = Base.GetUnitFactorAndPrefix(25000);
            Assert.Equal("k", unit.Key);
            Assert.Equal(1, unit.Value);
            Assert.True(Base.TryParseUnitValueToString(2500, unit, Nfi, false, false, out text));
            Assert.Equal("2.5", text);
        }

        [Fact]
        public void SecondsAndTimeStrings()
        {
            string text;
            // One minute or more is expected as hh:mm:ss with a trailing space; below one second
            // it is given in ms.
            Assert.True(Base.TryParseSecondsToTimeString(90, Nfi, false, false, out text));
            Assert.Equal("00:01:30 ", text);
            Assert.True(Base.TryParseSecondsToTimeString(0.005, Nfi, false, false, out text));
            Assert.Equal("5 ms", text);
            Assert.True(Base.TryParseSecondsToTimeString(2, Nfi, false, false, out text));
            Assert.Equal("2 s", text);

            double seconds;
            Assert.True(Base.TryParseTimeStringToSeconds("00:01:30", Nfi, out seconds));
            Assert.Equal(90, seconds);
            Assert.True(Base.TryParseTimeStringToSeconds("5 ms", Nfi, out seconds));
            Assert.Equal(0.005, seconds, 12);
            Assert.True(Base.TryParseTimeStringToSeconds("30s", Nfi, out seconds));
            Assert.Equal(30, seconds);
            // A malformed time string makes the parse fail.
            Assert.False(Base.TryParseTimeStringToSeconds("1:xx", Nfi, out seconds));
        }
    }

    public class HelperTests
    {
        [Fact]
        public void SmallHelpers()
        {
            Assert.True(Base.IsNumeric("1e3"));
            Assert.True(Base.IsNumeric(-4.5));
            Assert.False(Base.IsNumeric("abc"));
            Assert.True(Base.IsHex("1F"));
            Assert.False(Base.IsHex("G1"));

            // Quoted fields keep their quotes and are not split at inner commas. Empty fields are
            // kept, so a trailing comma gives a final "".
            Assert.Equal(new[] { "a", "\"b,c\"", "", "d" }, Base.Split("a,\"b,c\",,d").ToArray());
            Assert.Equal(new[] { "a", "" }, Base.Split("a,").ToArray());
            Assert.Matches(@"^\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d$", Base.TimeStamp());

            DataTable table = new DataTable("Parts");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add("Bolt", Guid.NewGuid(), 3);
            table.Rows.Add("Nut", Guid.NewGuid(), DBNull.Value);
            // Expected text is the table name, a line break, then a header and rows joined by ";"
            // with \r\n endings. The Guid column is left out, and DBNull becomes an empty field.
            Assert.Equal("Parts" + Environment.NewLine + "Name;Count\r\nBolt;3\r\nNut;\r\n", Base.DataTableToString(table, ";"));

            int calls = 0;
            EventHandler handler = delegate { calls++; };
            handler += delegate { calls += 10; };
            // Both attached handlers are removed and the variable ends up null; clearing a null
            // delegate again must not throw.
            Base.ClearDelegate(ref handler);
            Assert.Null(handler);
            Base.ClearDelegate(ref handler);

            string folder = TestHelpers.NewTempFolder();
            Assert.True(Base.CheckFolder(folder));
            // Checking an existing folder returns true and creates no files in it; a missing
            // folder gives false.
            Assert.Empty(Directory.GetFiles(folder));
            Assert.False(Base.CheckFolder(Path.Combine(folder, "missing")));
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Public fields and a parameterless constructor let XmlSerializer handle it; the class name
    /// becomes the root element.
    /// </summary>
    public class Settings
    {
        public string Name = "default";
        public int Count;
    }

    public class XmlSerializationTests
    {
        [Fact]
        public void ObjectsGoToXmlAndBack()
        {
            Exception error = null;
            string xml;
            Assert.True(Base.TryParseObjectToXmlString(new Settings { Name = "a", Count = 2 }, out xml, true, ref error));
            Assert.StartsWith("<Settings>", xml);
            Settings settings;
            Assert.True(Base.TryParseXmlStringToObject<Settings>(xml, out settings, ref error));
            Assert.Equal(2, settings.Count);
            object untyped;
            Assert.True(Base.TryParseXmlStringToObject(xml, out untyped, typeof(Settings), ref error));
            Assert.Equal("a", ((Settings)untyped).Name);

            // With these extra arguments, the expected output puts a line break and two spaces
            // before the root element.
            Assert.True(Base.TryParseObjectToXmlString(new Settings(), out xml, true, Encoding.UTF8, 1, 2, ' ', ref error));
            Assert.Contains("\r\n  <Settings>", xml);
            Assert.Contains("<Name>default</Name>", xml);

            // A null object fails with "No data to serialize", and a root element of another name
            // fails to deserialize as Settings.
            Assert.False(Base.TryParseObjectToXmlString(null, out xml, true, ref error));
            Assert.Equal("No data to serialize", error.Message);
            Assert.False(Base.TryParseXmlStringToObject<Settings>("<Other/>", out settings, ref error));
            Assert.NotNull(error);
        }

        [Fact]
        public void WriterNodeAndFileForms()
        {
            Exception error = null;
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                writer.WriteStartElement("Wrapper");
                // The object is written inside a Wrapper element. The Wrapper element, not
                // Settings, is later passed to TryParseXmlNodeToObject, which is still expected to
                // find Count 7.
                Assert.True(Base.TryWriteObjectToXmlTxtWriter(writer, new Settings { Count = 7 }, ref error));
                writer.WriteEndElement();
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(text.ToString());
            Settings settings;
            Assert.True(Base.TryParseXmlNodeToObject<Settings>(document.DocumentElement, out settings, ref error));
            Assert.Equal(7, settings.Count);
            Assert.False(Base.TryParseXmlNodeToObject<Settings>(null, out settings, ref error));

            string file = Path.Combine(TestHelpers.NewTempFolder(), "settings.xml");
            Assert.True(Base.SerializeObjectToFile(file, new Settings { Name = "file" }, ref error));
            Assert.True(Base.DeserializeObjectFromFile<Settings>(file, out settings, ref error));
            Assert.Equal("file", settings.Name);
            object untyped;
            Assert.True(Base.DeserializeObjectFromFile(file, out untyped, typeof(Settings), ref error));
            Assert.Equal("file", ((Settings)untyped).Name);
            // An empty file name fails before any writing, with its own message.
            Assert.False(Base.SerializeObjectToFile("", new Settings(), ref error));
            Assert.Equal("No file name selected.", error.Message);
            Assert.False(Base.DeserializeObjectFromFile<Settings>(file + ".missing", out settings, ref error));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }

    public class MovingAverageTests
    {
        [Fact]
        public void MovingAvgOverTheLastSteps()
        {
            // Values 3, 6, 9 and 12 give 3, 4.5, 6 and 9. Until three values are in, the average
            // is over those seen; after that it is over the last three, e.g. (6+9+12)/3 = 9.
            MovingAvg avg = new MovingAvg(3);
            Assert.Equal(0, avg.Avg);
            double[] expected = { 3, 4.5, 6, 9 };
            for (int i = 0; i < expected.Length; i++)
            {
                avg.AddValue(3 * (i + 1));
                Assert.Equal(expected[i], avg.Avg);
            }

            // Preset fills the window, so (10+10+40)/3 = 20. After SetSteps(2, 1) adds 3, the
            // average is (1+3)/2 = 2. The constructor's second argument presets in the same way.
            avg.Preset(10);
            avg.AddValue(40);
            Assert.Equal(20, avg.Avg);
            avg.Clear();
            avg.AddValue(5);
            Assert.Equal(5, avg.Avg);
            avg.SetSteps(2, 1);
            avg.AddValue(3);
            Assert.Equal(2, avg.Avg);
            Assert.Equal(8, new MovingAvg(4, 8).Avg);
        }

        [Fact]
        public void LazyMovingAvgWeighsNewValuesByTheStepsSoFar()
        {
            // The average is cumulative until four steps are reached: (10+20+30+40)/4 = 25. Each
            // new value then moves it by a quarter of the gap: 25 + (50−25)/4 = 31.25.
            LazyMovingAvg avg = new LazyMovingAvg(4);
            double[] expected = { 10, 15, 20, 25, 31.25 };
            for (int i = 0; i < expected.Length; i++)
            {
                avg.AddValue(10 * (i + 1));
                Assert.Equal(expected[i], avg.Avg);
            }

            // Preset with one step: adding 0 gives (100×1 + 0)/2 = 50. With 9 steps preset, the
            // weight is capped at 4: 100 + (0−100)/4 = 75.
            avg.Preset(100, 1);
            avg.AddValue(0);
            Assert.Equal(50, avg.Avg);
            LazyMovingAvg loaded = new LazyMovingAvg(4, 100, 9);
            loaded.AddValue(0);
            Assert.Equal(75, loaded.Avg);
            loaded.Clear();
            loaded.AddValue(7);
            Assert.Equal(7, loaded.Avg);
        }
    }

    public class XmlDataManagerTests : IDisposable
    {
        private string m_File = Path.Combine(TestHelpers.NewTempFolder(), "data.confxml");
        /// <summary>
        /// Each manager built by Manager appends the text of every Message it raises here.
        /// </summary>
        private List<string> m_Messages = new List<string>();

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(this.m_File), true);
        }

        private XmlDataManager<Settings> Manager(string Version)
        {
            XmlDataManager<Settings> manager = new XmlDataManager<Settings>(this);
            manager.FileVersion = new JalvanorVersion(Version);
            manager.Message += delegate(object sender, MessageEventArgs e) { this.m_Messages.Add(e.Message); };
            return manager;
        }

        [Fact]
        public void SaveAndLoadWithTitleAndVersionChecks()
        {
            XmlDataManager<Settings> writer = this.Manager("1.2.0");
            writer.Data = new Settings { Name = "saved", Count = 4 };
            Assert.True(writer.SaveData(this.m_File));
            // The saved file is expected to carry this Title attribute.
            Assert.Contains("Title=\"Jalvanor.JalvaNor.Framework.Tests_Settings\"", File.ReadAllText(this.m_File));

            XmlDataManager<Settings> reader = this.Manager("1.2.0");
            Assert.True(reader.LoadData(this.m_File, false));
            Assert.Equal("saved", reader.Data.Name);
            Assert.Equal(4, reader.Data.Count);

            XmlDataManager<Settings> newer = this.Manager("1.3.0");
            // The file is 1.2.0. A 1.3.0 manager rejects it unless AllowOlderVersion is set, and a
            // 1.1.0 manager unless AllowNewerVersion is set.
            Assert.False(newer.LoadData(this.m_File, false));
            Assert.Contains("does not belong to this application version", this.m_Messages[0]);
            newer.AllowOlderVersion = true;
            Assert.True(newer.LoadData(this.m_File, false));

            XmlDataManager<Settings> older = this.Manager("1.1.0");
            Assert.False(older.LoadData(this.m_File, false));
            older.AllowNewerVersion = true;
            Assert.True(older.LoadData(this.m_File, false));

            XmlDataManager<Settings> other = this.Manager("1.2.0");
            // Version matches but the title differs; the error message names the manager's own
            // title.
            other.FileTitle = "Other";
            Assert.False(other.LoadData(this.m_File, false));
            Assert.Contains("does not belong to this application (Other)", other.Error.Message);

            // Left at the default FileVersion, a manager reloads its own file.
            XmlDataManager<Settings> plain = new XmlDataManager<Settings>(this);
            // The FileVersion set in this test's managers is left at its default here.
            plain.Data = new Settings { Name = "plain" };
            Assert.True(plain.SaveData(this.m_File));
            plain = new XmlDataManager<Settings>(this);
            Assert.True(plain.LoadData(this.m_File, false));
            Assert.Equal("plain", plain.Data.Name);
        }

        [Fact]
        public void GenerateIfNotExistsWritesTheDefaults()
        {
            XmlDataManager<Settings> manager = this.Manager("1.0.0");
            // A missing file without generation fails, and the same text is set as Error and
            // raised as Message.
            Assert.False(manager.LoadData(this.m_File, false));
            Assert.Equal("No file to load!", manager.Error.Message);
            Assert.Equal("No file to load!", this.m_Messages[0]);

            // With generation on, the defaults are written and loaded, so a new manager can then
            // read the file.
            Assert.True(manager.LoadData(this.m_File, true));
            Assert.Equal("default", manager.Data.Name);
            Assert.True(this.Manager("1.0.0").LoadData(this.m_File, false));

            XmlDataManager<Settings> other = this.Manager("2.0.0");
            other.FileTitle = "Other";
            other.Data = new Settings { Count = 9 };
            // With generation on, a file whose title and version do not match is overwritten and
            // reported as success. The rewritten file carries Title="Other".
            Assert.True(other.LoadData(this.m_File, true));
            Assert.Contains("Title=\"Other\"", File.ReadAllText(this.m_File));
        }
    }
}
