/*
 * Tests the language manager against a Deutsch.lng file that each test writes to a Languages
 * folder beside the executable and deletes afterwards, with English taken from this assembly. A
 * text is looked up in the current language, then in English, then the given default is used, and
 * a literal \n in any of them becomes a line break.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Jalvanor.JalvaNor.Framework.LanguageSupport;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    public class LanguageManagerTests : IDisposable
    {
        // Languages lie in sub-folders of the program's folder; English is embedded in this assembly.
        private string m_Folder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Languages");

        public LanguageManagerTests()
        {
            Directory.CreateDirectory(this.m_Folder);
            // The file is UTF-16 text with a Key/Text header line and one tab-separated form.item
            // pair per line; Farewell has empty text, so it falls back to English "Goodbye".
            File.WriteAllText(Path.Combine(this.m_Folder, "Deutsch.lng"),
                "Key\tText\r\nForm1.Greeting\tHallo\\nWelt\r\nForm1.btnOk\tJa\r\nForm1.Farewell\t\r\n", Encoding.Unicode);
            // Tells the manager which assemblies hold the embedded English texts.
            LanguageManager.SetAssemblyList(new List<Assembly> { typeof(LanguageManagerTests).Assembly });
        }

        public void Dispose()
        {
            // The manager's state is static, so each test must leave the default language set for
            // the next one.
            LanguageManager.SetLanguage(LanguageManager.DefaultLanguageName);
            Directory.Delete(this.m_Folder, true);
        }

        [Fact]
        public void TextsComeFromTheCurrentLanguageThenEnglishThenTheDefault()
        {
            Assert.Equal(new[] { "English", "Deutsch" }, LanguageManager.GetLanguageList().ToArray());
            Assert.Equal("Hello\r\nWorld", LanguageManager.GetItem("Form1", "Greeting", "Hi", "1", ""));
            Assert.Equal("Line 1\r\nLine 2", LanguageManager.GetItem("Form1", "Missing", "Line 1\\nLine 2", "1", ""));

            int changed = 0;
            EventHandler handler = delegate { changed++; };
            LanguageManager.LanguageChanged += handler;
            Assert.True(LanguageManager.SetLanguage("Deutsch"));
            // Choosing the current language again answers false and raises no second event, so the
            // count stays 1.
            Assert.False(LanguageManager.SetLanguage("Deutsch"));
            LanguageManager.LanguageChanged -= handler;

            Assert.Equal(1, changed);
            Assert.Equal("Deutsch", LanguageManager.CurrentLanguage);
            Assert.Equal("Hallo\r\nWelt", LanguageManager.GetItem("Form1", "Greeting", "Hi", "1", ""));
            Assert.Equal("Goodbye", LanguageManager.GetItem("Form1", "Farewell", "Bye", "1", ""));

            Button button = new Button();
            button.Name = "btnOk";
            Assert.True(LanguageManager.SetControlText("Form1", button, "Okay", "1", ""));
            Assert.Equal("Ja", button.Text);
            button.Name = "btnCancel";
            // With no text for btnCancel the call answers false and still sets the given default
            // as the control's text.
            Assert.False(LanguageManager.SetControlText("Form1", button, "Cancel", "1", ""));
            Assert.Equal("Cancel", button.Text);

            // An unknown language answers false and leaves English current.
            Assert.False(LanguageManager.SetLanguage("Klingon"));
            Assert.Equal("English", LanguageManager.CurrentLanguage);
            Assert.Equal("Hello\r\nWorld", LanguageManager.GetItem("Form1", "Greeting", "Hi", "1", ""));
        }
    }
}
