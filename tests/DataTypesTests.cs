/*
 * Tests the framework's data types: how versions are parsed, printed and ordered, three-valued
 * logic, double-precision rectangles and their XML form, a binding list that sorts, searches and
 * can undo its sort, property-change events of proxy settings, designator/value pairs, and loading
 * images from files. Each test builds its own objects and checks them only through asserts, so the
 * test classes share no state. The list tests build their input with People and compare orders
 * through Names, and the image test uses TestHelpers for temp folders and colour checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using Jalvanor.JalvaNor.Framework.DataTypes;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    public class JalvanorVersionTests
    {
        [Fact]
        public void ParsesPrintsAndCompares()
        {
            JalvanorVersion release = new JalvanorVersion("1.2.3");
            JalvanorVersion beta = new JalvanorVersion("1.2.3 beta4");
            Assert.Equal("1.2.3", release.ToString());
            Assert.Equal("1.2.3 beta4", beta.ToString());
            Assert.Equal(beta, new JalvanorVersion("1.2.3.4"));
            Assert.Equal(release, new JalvanorVersion(new Version(1, 2, 3, 0)));
            // A Version with no build part prints that part as 0, and the parameterless
            // constructor gives 0.0.0.
            Assert.Equal("4.5.0", new JalvanorVersion(new Version(4, 5)).ToString());
            Assert.Equal("0.0.0", new JalvanorVersion().ToString());
            Assert.True(beta.IsBeta);

            // A beta sorts below the release with the same three numbers, so 1.2.3 beta4 < 1.2.3
            // while 1.1.9 stays below both.
            Assert.True(beta < release);
            Assert.True(release > beta);
            Assert.True(beta <= release && release <= new JalvanorVersion(1, 2, 3));
            Assert.True(release >= beta && release >= new JalvanorVersion(1, 2, 3));
            Assert.False(release < new JalvanorVersion(1, 1, 9));
            Assert.True(new JalvanorVersion(2, 0, 0) > new JalvanorVersion(1, 9, 9));
            Assert.True(release == new JalvanorVersion(1, 2, 3) && release != beta);
            Assert.Equal(-1, beta.CompareTo(release));
            Assert.Equal(1, release.CompareTo((object)beta));
            Assert.Equal(0, release.CompareTo(new JalvanorVersion(1, 2, 3)));
            // Any version compares greater than null, but CompareTo with an object of another type
            // throws ArgumentException, whereas Equals with such an object only answers false.
            Assert.Equal(1, release.CompareTo(null));
            Assert.True(release.Equals((object)new JalvanorVersion(1, 2, 3)));
            Assert.False(release.Equals("1.2.3"));
            Assert.Throws<ArgumentException>(() => release.CompareTo((object)"1.2.3"));
        }

        [Fact]
        public void TryParseAnswersFalseForBadTextOrP4Above100()
        {
            JalvanorVersion version;
            // A fourth part of 100 is still accepted, and it does not make the version a beta.
            Assert.True(JalvanorVersion.TryParse("4.5.6.100", out version));
            Assert.False(version.IsBeta);
            // Fewer than three parts fail, and the out value is then null rather than a default
            // version.
            Assert.False(JalvanorVersion.TryParse("1.2", out version));
            Assert.Null(version);
            Assert.False(JalvanorVersion.TryParse("1.x.3", out version));
            Assert.False(JalvanorVersion.TryParse("1.2.3.101", out version));
            // The Version overload keeps the same limit: 101 fails and 7 becomes beta7.
            Assert.False(JalvanorVersion.TryParse(new Version(1, 2, 3, 101), out version));
            Assert.True(JalvanorVersion.TryParse(new Version(1, 2, 3, 7), out version));
            Assert.Equal("1.2.3 beta7", version.ToString());
            // Assert.Throws matches the exact type, so the constructor must throw a plain
            // Exception for 101, not a subclass.
            Assert.Throws<Exception>(() => new JalvanorVersion(1, 2, 3, 101));
        }
    }

    public class TriStateTests
    {
        [Fact]
        public void ThreeValuedLogic()
        {
            // Both values come from bools through an implicit conversion; unknown can only be
            // named through the UNKNOWN constant.
            TriState yes = true;
            TriState no = false;
            TriState unknown = TriState.UNKNOWN;

            // The operators follow three-valued logic: with AND, false wins over unknown; with OR,
            // true wins over unknown; otherwise unknown spreads.
            Assert.Equal(TriState.TRUE, (TriState.States)(yes & yes));
            Assert.Equal(TriState.FALSE, (TriState.States)(yes & no));
            Assert.Equal(TriState.UNKNOWN, (TriState.States)(yes & unknown));
            Assert.Equal(TriState.FALSE, (TriState.States)(unknown & no));
            Assert.Equal(TriState.TRUE, (TriState.States)(unknown | yes));
            Assert.Equal(TriState.UNKNOWN, (TriState.States)(unknown | no));
            Assert.Equal(TriState.FALSE, (TriState.States)(no | no));
            Assert.Equal(no, !yes);
            // Negating unknown leaves it unknown.
            Assert.Equal(unknown, !unknown);

            // In a condition and when cast to bool, only TRUE counts as true, so unknown acts like
            // false.
            Assert.True(yes ? true : false);
            Assert.False(unknown ? true : false);
            Assert.True((bool)yes);
            Assert.False((bool)unknown);
            Assert.True(no == TriState.FALSE);
            Assert.True(no != unknown);
            Assert.True(yes.Equals((object)(TriState)true));
            Assert.False(no.Equals(TriState.TRUE));
            Assert.False(yes.Equals("TRUE"));
            Assert.Equal("UNKNOWN", unknown.ToString());
            // Reset brings any state back to UNKNOWN.
            yes.Reset();
            Assert.Equal(TriState.UNKNOWN, yes.State);
        }
    }

    public class RectDTests
    {
        [Fact]
        public void RectangleFromPointAndSize()
        {
            // The edges come from point plus size: Right = 10 + 30 = 40 and Bottom = 20 + 40 = 60,
            // so here Bottom lies below Top in value terms, as on screen.
            RectD rect = new RectD(new PointD(10, 20), new SizeD { Width = 30, Height = 40 });
            Assert.Equal(new[] { 10.0, 20, 40, 60 }, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
            Assert.Equal(new PointD(10, 20), rect.Location);
            Assert.False(rect.IsEmpty);
            Assert.True(RectD.Empty.IsEmpty);

            // Setting Location moves the whole rectangle and keeps its size, so Right becomes 50 +
            // 30 = 80.
            rect.Location = new PointD(50, 100);
            Assert.Equal(80, rect.Right);
            // Right 20 now lies left of Left 50 and Bottom 70 above Top 100; Normalize swaps each
            // pair so that Left <= Right and Top <= Bottom.
            rect.Right = 20;
            rect.Bottom = 70;
            rect.Normalize();
            Assert.Equal(new[] { 20.0, 70, 50, 100 }, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
            // The copy constructor gives a rectangle equal to one of 30 by 30 at (20, 70).
            Assert.Equal(new RectD(new PointD(20, 70), new SizeD { Width = 30, Height = 30 }), new RectD(rect));
        }

        [Fact]
        public void XmlSerializationKeepsTheRectangle()
        {
            RectD rect = new RectD(new PointD(1.5, -2), new SizeD { Width = 3, Height = 4.25 });
            XmlSerializer serializer = new XmlSerializer(typeof(RectD));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, rect);

            // The written XML has no text "Left", yet reading it back gives an equal rectangle, so
            // the edges survive through whatever the serializer does write.
            Assert.DoesNotContain("Left", writer.ToString());
            Assert.Equal(rect, (RectD)serializer.Deserialize(new StringReader(writer.ToString())));
        }
    }

    /// <summary>
    /// Name and Age are comparable and so sortable, while Point does not implement IComparable,
    /// which the test on sorting by Place relies on.
    /// </summary>
    public class Person
    {
        public Person() { }
        public Person(string Name, int Age) { this.Name = Name; this.Age = Age; }
        public string Name { get; set; }
        public int Age { get; set; }
        public Point Place { get; set; }
    }

    public class SortableSearchableListTests
    {
        /// <summary>
        /// The order added here, Carl 30, Anna 50, Bert 20, Dora 40, is the order RemoveSort has to
        /// bring back.
        /// </summary>
        private static SortableSearchableList<Person> People()
        {
            SortableSearchableList<Person> list = new SortableSearchableList<Person>();
            list.Add(new Person("Carl", 30));
            list.Add(new Person("Anna", 50));
            list.Add(new Person("Bert", 20));
            list.Add(new Person("Dora", 40));
            return list;
        }

        private static string Names(IEnumerable<Person> People)
        {
            List<string> names = new List<string>();
            foreach (Person person in People) names.Add(person.Name);
            return String.Join(",", names);
        }

        [Fact]
        public void SortsFindsAndRestoresTheFirstOrder()
        {
            SortableSearchableList<Person> list = People();
            IBindingList bindingList = list;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(Person));
            Assert.True(bindingList.SupportsSorting && bindingList.SupportsSearching);

            bindingList.ApplySort(properties["Name"], ListSortDirection.Ascending);
            Assert.Equal("Anna,Bert,Carl,Dora", Names(list));
            bindingList.ApplySort(properties["Age"], ListSortDirection.Descending);
            // Descending by age gives Anna 50, Dora 40, Carl 30, Bert 20.
            Assert.Equal("Anna,Dora,Carl,Bert", Names(list));
            Assert.Equal(ListSortDirection.Descending, bindingList.SortDirection);

            // Find returns the index in the current sorted order, and -1 both for a value that is
            // absent and for a property name Person does not have.
            Assert.Equal(2, list.Find("Name", "Carl"));
            Assert.Equal(-1, list.Find("Name", "Zoe"));
            Assert.Equal(-1, list.Find("Height", 1));

            list.RemoveSort();
            Assert.Equal("Carl,Anna,Bert,Dora", Names(list));
            // Once the sort is removed, a new item stays where it was added.
            list.AddNew().Name = "Eve";
            // EndNew commits the item made by AddNew at index 4, at the end of the list.
            list.EndNew(4);
            Assert.Equal("Carl,Anna,Bert,Dora,Eve", Names(list));

            // An unset property value sorts first and is no obstacle to a search.
            list[4].Name = null;
            bindingList.ApplySort(properties["Name"], ListSortDirection.Ascending);
            Assert.Null(list[0].Name);
            // The null name sorts ahead of Anna, so every other name moves one place down and Carl
            // is at 3.
            Assert.Equal(3, list.Find("Name", "Carl"));

            // Repeated values: each slot takes an item not yet placed, RemoveSort finds the items themselves.
            list = new SortableSearchableList<Person>();
            int[] ages = { 30, 25, 20, 20, 30, 25 };
            for (int i = 0; i < ages.Length; i++) list.Add(new Person("P" + i, ages[i]));
            Func<string> ageList = () => String.Join(",", new List<Person>(list).ConvertAll(p => p.Age));
            ((IBindingList)list).ApplySort(properties["Age"], ListSortDirection.Ascending);
            // The input is P0 30, P1 25, P2 20, P3 20, P4 30, P5 25, so each age appears twice and
            // only object identity can tell the items apart.
            Assert.Equal("20,20,25,25,30,30", ageList());
            ((IBindingList)list).ApplySort(properties["Age"], ListSortDirection.Descending);
            Assert.Equal("30,30,25,25,20,20", ageList());
            list.RemoveSort();
            Assert.Equal("P0,P1,P2,P3,P4,P5", Names(list));
        }

        [Fact]
        public void SortByAPropertyThatIsNotComparableThrows()
        {
            IBindingList list = People();
            // Sorting by a property whose type is not comparable throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => list.ApplySort(TypeDescriptor.GetProperties(typeof(Person))["Place"], ListSortDirection.Ascending));
        }
    }

    public class PropertyMonitoringTests
    {
        [Fact]
        public void ProxySettingsAnnounceChangesUnderTheirOwnNames()
        {
            // A new instance starts with its events suspended, so the first change below marks it
            // dirty but raises nothing.
            pmProxySettings settings = new pmProxySettings();
            List<string> changes = new List<string>();
            settings.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) { changes.Add(e.PropertyName); };

            settings.UseProxy = true;
            Assert.Empty(changes);
            Assert.True(settings.Dirty);
            settings.ResetDirty();

            // Resuming with false turns events on without raising a catch-up event.
            settings.ResumePropertyChanged(false);
            settings.UsePassword = true;
            settings.ProxyAddress = "proxy";
            // Setting the same value again raises no second event, so ProxyAddress appears only
            // once in the list below.
            settings.ProxyAddress = "proxy";
            settings.ProxyPort = 8080;
            settings.UserName = "user";
            settings.Password = "secret";
            settings.Domain = "domain";
            settings.BypassOnLocal = true;
            Assert.Equal(new[] { "UsePassword", "ProxyAddress", "ProxyPort", "UserName", "Password", "Domain", "BypassOnLocal" }, changes.ToArray());
            Assert.True(settings.Dirty);

            settings.SuspendPropertyChanged();
            settings.Domain = "other";
            Assert.Equal(7, changes.Count);
            settings.ResumePropertyChanged(true);
            // While suspended, changes raise nothing; resuming with true raises one event with an
            // empty name, the PropertyChangedEventArgs sign for all properties.
            Assert.Equal(String.Empty, changes[7]);

            // The copy constructor takes over every value, including the Domain set while events
            // were suspended.
            pmProxySettings copy = new pmProxySettings(settings);
            Assert.Equal("other", copy.Domain);
            Assert.True(copy.UsePassword && copy.UseProxy && copy.BypassOnLocal);
            Assert.Equal(8080, copy.ProxyPort);
            // SetDefault clears UseProxy and sets ProxyAddress to the empty string, not null.
            copy.SetDefault();
            Assert.False(copy.UseProxy);
            Assert.Equal(String.Empty, copy.ProxyAddress);
        }
    }

    public class DesignatorValuePairTests
    {
        [Fact]
        public void EqualsComparesDesignatorAndValue()
        {
            DesignatorValuePair<int> pair = new DesignatorValuePair<int>("Speed", 5);
            // ToString gives only the designator.
            Assert.Equal("Speed", pair.ToString());
            Assert.True(pair.Equals(new DesignatorValuePair<int>("Speed", 5)));
            Assert.False(pair.Equals(new DesignatorValuePair<int>("Speed", 6)));
            Assert.False(pair.Equals(new DesignatorValuePair<int>("Size", 5)));
            // A pair with another type argument is never equal, even with the same designator and
            // an equal number.
            Assert.False(pair.Equals(new DesignatorValuePair<long>("Speed", 5)));
            Assert.True(new DesignatorValuePair<string>("A", null).Equals(new DesignatorValuePair<string>("A", null)));
            // Equal pairs must also have equal hash codes, or the set would keep both.
            Assert.Single(new HashSet<DesignatorValuePair<int>> { pair, new DesignatorValuePair<int>("Speed", 5) });
        }
    }

    public class NImageTests
    {
        [Fact]
        public void LoadsAPngAndLeavesTheFileFree()
        {
            string folder = TestHelpers.NewTempFolder();
            string file = Path.Combine(folder, "image.png");
            using (Bitmap bitmap = new Bitmap(4, 3))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(file, ImageFormat.Png);
            }

            Image image = NImage.ImageFromFile(file);
            Bitmap loaded = NImage.BitmapFromFile(file);
            // The file is deleted right after both loads, which only succeeds if neither load
            // keeps it open.
            File.Delete(file);

            Assert.Equal(new Size(4, 3), image.Size);
            TestHelpers.AssertColor(Color.Red, loaded.GetPixel(1, 1));
            // A missing file and a file that is not an image both give null rather than an
            // exception.
            Assert.Null(NImage.ImageFromFile(file));
            File.WriteAllText(file, "no image");
            Assert.Null(NImage.BitmapFromFile(file));
            Directory.Delete(folder, true);
        }
    }
}
