/*
 * xUnit tests that drive the toolbox widgets and dialogs the way a user would. Dialogs arms a
 * one-shot timer before a blocking modal call, so its handler runs inside the dialog's message
 * loop and finds, fills and clicks controls. The file dialog and input container tests depend on
 * that order. The number box tests use subclasses that expose the protected key, character and
 * focus handlers, and count the events that come back. The painted widget tests render controls to
 * bitmaps and check pixel colours and the bounds of dark ink, and the border editor test stands in
 * for a PropertyGrid drop-down service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Jalvanor.JalvaNor.Framework.ToolBox;
using Jalvanor.JalvaNor.Framework.ToolBox.Widgets;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    /// <summary>
    /// Helpers for acting on modal windows. WhenShown and Click must be called before the call that
    /// shows the dialog, because that call blocks until the dialog closes.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Once the next modal dialog is up, lets Answer act on it, as a user would.
        /// </summary>
        public static void WhenShown(Action<Form> Answer)
        {
            // A Windows Forms timer ticks on the UI thread through the message loop, so it still
            // fires while a modal dialog runs its own loop.
            Timer timer = new Timer();
            // 200 ms gives the dialog time to open; Answer gets whichever form is last in
            // OpenForms at the first tick.
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Stopping first makes the handler run once, so one call answers one dialog.
                timer.Stop();
                // The newest open form is taken as the dialog, so the dialogs must be managed
                // forms listed in Application.OpenForms.
                Answer(Application.OpenForms[Application.OpenForms.Count - 1]);
            };
            timer.Start();
        }

        /// <summary>
        /// Searches depth-first, in Controls order, for the first control of type T that Match
        /// accepts, and returns null when none does.
        /// </summary>
        public static T Find<T>(Control Parent, Predicate<T> Match) where T : Control
        {
            foreach (Control control in Parent.Controls)
            {
                // A control of type T that fails Match is still searched inside, like any other
                // control. For example, a Panel holding a Button is descended into when looking
                // for a Button.
                T found = (control as T != null && Match((T)control)) ? (T)control : Find<T>(control, Match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The innermost control that a mouse click on Target's centre reaches, from Dialog down.</summary>
        public static Control At(Control Dialog, Control Target)
        {
            // The target's centre is taken in screen coordinates, so each level can convert it to
            // its own client coordinates.
            Point point = Target.PointToScreen(new Point(Target.Width / 2, Target.Height / 2));
            Control hit = Dialog;
            // Each pass goes one level down through the child under the point and stops when
            // GetChildAtPoint returns null, leaving hit on the deepest control reached.
            for (Control child = hit; child != null; child = hit.GetChildAtPoint(hit.PointToClient(point)))
            {
                hit = child;
            }
            return hit;
        }

        /// <summary>Types a file name into a file dialog (if given) and clicks one of its buttons.</summary>
        public static void Click(string Button, string FileName)
        {
            WhenShown(delegate(Form dialog)
            {
                if (FileName != null)
                {
                    // The file name box is found as the ComboBox on the same row as the label
                    // reading "File name:", so that label must exist and share its Top.
                    Label label = Find<Label>(dialog, l => l.Text == "File name:");
                    Find<ComboBox>(dialog, c => c.Top == label.Top).Text = FileName;
                }
                // The button is matched by its exact text, such as "Save", "Open", "OK" or
                // "Cancel".
                Find<Button>(dialog, b => b.Text == Button).PerformClick();
            });
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test runs with its own empty temporary
    /// folder as the working folder, which Dispose restores and deletes.
    /// </summary>
    public class FileDialogTests : IDisposable
    {
        private string m_Folder = TestHelpers.NewTempFolder();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the working folder
        /// before it is changed.
        /// </summary>
        private string m_WorkingFolder = Environment.CurrentDirectory;

        public FileDialogTests()
        {
            // The file dialogs open in the working folder; an empty one keeps them quick.
            Environment.CurrentDirectory = this.m_Folder;
        }

        public void Dispose()
        {
            // The working folder is restored before the deletion, so the process no longer sits in
            // the folder it removes.
            Environment.CurrentDirectory = this.m_WorkingFolder;
            Directory.Delete(this.m_Folder, true);
        }

        [Fact]
        public void DialogsChooseFilesAndFolders()
        {
            string file = Path.Combine(this.m_Folder, "notes.txt");
            Exception error = null;
            // Armed before StringToFile opens its dialog. No name is typed, and the test expects
            // the file path passed in to be written.
            Dialogs.Click("Save", null);
            Base.StringToFile("some notes", "Save notes", file, Base.XmlFileFilter, ref error);
            Assert.Null(error);
            Assert.Equal("some notes", File.ReadAllText(file));

            // Each Click answers only the next dialog, so every call that opens a dialog is
            // preceded by its own Click.
            Dialogs.Click("Open", file);
            Assert.Equal("some notes", Base.FileToString("Open notes", null, ref error));
            Dialogs.Click("Open", file);
            Assert.Equal(file, Base.GetFileToOpen("Open"));
            Dialogs.Click("Open", file);
            Assert.Equal(new[] { file }, Base.GetFilesToOpen("Open").ToArray());
            // The typed other.txt replaces the suggested notes.txt in the returned path.
            Dialogs.Click("Save", Path.Combine(this.m_Folder, "other.txt"));
            Assert.Equal(Path.Combine(this.m_Folder, "other.txt"), Base.GetFileToSave("Save", "notes.txt"));
            Dialogs.Click("OK", null);
            // Clicking OK without choosing anything is expected to return the starting folder
            // passed in.
            Assert.Equal(this.m_Folder, Base.GetFolder("Choose", false, this.m_Folder));
        }

        [Fact]
        public void CancelledDialogsSelectNothing()
        {
            Exception error = null;
            // A cancelled save reports "No file selected." through the ref error and writes
            // nothing.
            Dialogs.Click("Cancel", null);
            Base.StringToFile("text", "Save", "x.txt", null, ref error);
            Assert.Equal("No file selected.", error.Message);
            Assert.False(File.Exists(Path.Combine(this.m_Folder, "x.txt")));

            // Reset so the next check sees the error set by FileToString, not the one left over
            // from StringToFile.
            error = null;
            Dialogs.Click("Cancel", null);
            Assert.Equal(String.Empty, Base.FileToString("Open", Base.CsvFileFilter, ref error));
            Assert.Equal("No file selected.", error.Message);
            Dialogs.Click("Cancel", null);
            // Assert.Empty fails on null, so a cancelled multi-file dialog must return an empty
            // list.
            Assert.Empty(Base.GetFilesToOpen("Open"));
            Dialogs.Click("Cancel", null);
            Assert.Equal(String.Empty, Base.GetFolder("Choose", true));
        }
    }

    /// <summary>Number boxes that the test types into, as the keyboard would.</summary>
    internal class KeyedByteBox : ByteBox
    {
        /// <summary>
        /// Calls OnKeyDown directly, so arrows and shortcuts reach the box's key handling without
        /// focus or a real key press.
        /// </summary>
        public void Key(Keys KeyData) { this.OnKeyDown(new KeyEventArgs(KeyData)); }
        /// <summary>
        /// Sends a message carrying the character straight to WndProc, so the box's own handling of
        /// typed characters runs instead of the Text setter. Reading Handle creates the window if
        /// it does not exist yet.
        /// </summary>
        public void Type(char Digit) { Message m = Message.Create(this.Handle, 0x102, new IntPtr(Digit), IntPtr.Zero); this.WndProc(ref m); }
        /// <summary>
        /// Runs the lost-focus handling even though the box never had focus.
        /// </summary>
        public void Leave() { this.OnLostFocus(EventArgs.Empty); }
        /// <summary>
        /// Sends the message that AssertOwnMenuOpens expects to open the menu, with the box's own
        /// handle as the window.
        /// </summary>
        public void ContextMenuKey() { Message m = Message.Create(this.Handle, 0x7B, this.Handle, new IntPtr(-1)); this.WndProc(ref m); }
    }

    /// <summary>
    /// Same entry points as KeyedByteBox, for the IntegerBox test.
    /// </summary>
    internal class KeyedIntegerBox : IntegerBox
    {
        public void Key(Keys KeyData) { this.OnKeyDown(new KeyEventArgs(KeyData)); }
        public void Type(char Digit) { Message m = Message.Create(this.Handle, 0x102, new IntPtr(Digit), IntPtr.Zero); this.WndProc(ref m); }
        public void Leave() { this.OnLostFocus(EventArgs.Empty); }
        public void ContextMenuKey() { Message m = Message.Create(this.Handle, 0x7B, this.Handle, new IntPtr(-1)); this.WndProc(ref m); }
    }

    public class NumberBoxTests
    {
        /// <summary>The context menu key (or a right click) opens the widget's own menu.</summary>
        private static void AssertOwnMenuOpens(TextBox Box, Action ContextMenuKey)
        {
            // Mono keeps a text box's default menu in Control.context_menu, where WM_CONTEXTMENU looks
            // first (the ContextMenu getter hides it); shown, it would wait in a modal menu loop.
            Assert.Null(typeof(Control).GetField("context_menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Box));
            int opened = 0;
            // Cancelling in Opening keeps the menu from showing, so no menu loop blocks the test.
            // The count shows that the key reached this ContextMenuStrip.
            Box.ContextMenuStrip.Opening += delegate(object sender, CancelEventArgs e) { opened++; e.Cancel = true; };
            ContextMenuKey();
            Assert.Equal(1, opened);
        }

        [Fact]
        public void ByteBoxAcceptsOnlyInRangeNumbers()
        {
            KeyedByteBox box = new KeyedByteBox();
            int threeDigits = 0;
            box.ThreeDigitsEntered += delegate { threeDigits++; };
            int changes = 0;
            box.ValueChanged += delegate { changes++; };
            // Set before any text, so 150 is in range and 250 is not.
            box.Maximum = 200;

            // A cleared box counts as 0; copying it puts nothing on the clipboard.
            box.Text = "";
            box.ContextMenuStrip.Items["tsmiCopy"].PerformClick();
            box.Text = "150";
            Assert.Equal(150, box.Value);
            // Only 150 has counted so far; clearing the box raised no ValueChanged.
            Assert.Equal(1, threeDigits);
            Assert.Equal(1, changes);
            // The over-range 250, the negative -1 and the non-numeric 1x are each refused, so the
            // text keeps the last accepted value.
            box.Text = "250";
            box.Text = "-1";
            box.Text = "1x";
            Assert.Equal("150", box.Text);
            // An out-of-range Value throws rather than being clamped.
            Assert.Throws<ArgumentOutOfRangeException>(() => box.Value = 201);

            box.Increment = 30;
            box.Key(Keys.Up);
            Assert.Equal(180, box.Value);
            // With Increment 30, a second Up would give 210, above Maximum 200. It is refused
            // rather than clamped to 200.
            box.Key(Keys.Up);
            Assert.Equal(180, box.Value);
            box.Key(Keys.Down);
            Assert.Equal(150, box.Value);
            box.Key(Keys.OemPeriod);
            Assert.Equal(4, threeDigits);
            // ValueChanged counts 150, 180 and 150; the refused Up adds nothing.
            Assert.Equal(3, changes);

            // Typed digit by digit, a number passes below Minimum; left there, it gives way.
            box.Minimum = 100;
            // SelectAll makes the first typed digit replace the whole text.
            box.SelectAll();
            box.Type('1');
            box.Type('2');
            // 12 is shown although it is below Minimum 100. Value keeps 150 until a valid number
            // such as 125 is complete.
            Assert.Equal("12", box.Text);
            Assert.Equal(150, box.Value);
            box.Type('5');
            Assert.Equal(125, box.Value);
            box.SelectAll();
            box.Type('1');
            // Leaving with 1, which is below Minimum, puts back the text of the last valid value,
            // 125.
            box.Leave();
            Assert.Equal("125", box.Text);

            // Lowering Maximum below the current 125 pulls the value and the text down to 100.
            box.Maximum = 100;
            Assert.Equal(100, box.Value);
            Assert.Equal("100", box.Text);
            // A Minimum of 120, above Maximum 100, raises Maximum to 120 and the value with it.
            box.Minimum = 120;
            Assert.Equal(120, box.Maximum);
            Assert.Equal(120, box.Value);
            Assert.Throws<ArgumentOutOfRangeException>(() => box.MaxLength = 4);

            int copies = 0, pastes = 0;
            // Pressed before any handler is attached, so it is not counted; copies and pastes
            // count only the later presses.
            box.Key(Keys.Control | Keys.C);
            box.ShortcutCopy += delegate { copies++; };
            box.ShortcutPaste += delegate { pastes++; };
            box.Key(Keys.Control | Keys.C);
            box.Key(Keys.Control | Keys.V);
            Assert.Equal(1, copies);
            Assert.Equal(1, pastes);

            // The context menu key or a right click opens the widget's own menu, not a default ContextMenu.
            AssertOwnMenuOpens(box, box.ContextMenuKey);
            // The menu's copy item raises ShortcutCopy just as Ctrl+C does, bringing copies to 2.
            box.ContextMenuStrip.Items["tsmiCopy"].PerformClick();
            Assert.Equal(2, copies);
        }

        [Fact]
        public void IntegerBoxAcceptsOnlyInRangeNumbers()
        {
            KeyedIntegerBox box = new KeyedIntegerBox();
            int digitsReached = 0, changes = 0;
            box.MaxNumberOfDigitsReached += delegate { digitsReached++; };
            box.ValueChanged += delegate { changes++; };
            box.Minimum = -50;
            box.MaxNumberOfDigits = 2;
            // 3 is the two digits plus one more character, which leaves room for a sign as in -42.
            Assert.Equal(3, box.MaxLength);

            box.Text = "-42";
            Assert.Equal(-42, box.Value);
            // Reaching two digits with -42 raises MaxNumberOfDigitsReached once.
            Assert.Equal(1, digitsReached);
            // 101 has more digits than allowed and 4.5 is not an integer, so both are refused and
            // -42 remains.
            box.Text = "101";
            box.Text = "4.5";
            Assert.Equal(-42, box.Value);
            // A leading plus is accepted and dropped, so ToString gives 7.
            box.Text = "+7";
            Assert.Equal("7", box.ToString());
            Assert.Throws<ArgumentOutOfRangeException>(() => box.Value = -51);

            box.Increment = 60;
            box.Key(Keys.Up);
            Assert.Equal(67, box.Value);
            // With Increment 60, a second Up would need three digits (127) and is refused.
            box.Key(Keys.Up);
            Assert.Equal(67, box.Value);
            box.Key(Keys.Down);
            // Down takes 67 to 7. Another Down would give -53, below Minimum -50, so the value
            // stays at 7.
            box.Key(Keys.Down);
            Assert.Equal(7, box.Value);
            box.InterceptArrowKeys = false;
            box.Key(Keys.Down);
            Assert.Equal(7, box.Value);
            // Four changes: -42, 7, 67 and 7.
            Assert.Equal(4, changes);

            // Typed digit by digit, a number passes below Minimum; left there, it gives way.
            box.Minimum = 10;
            box.SelectAll();
            box.Type('1');
            box.Type('5');
            Assert.Equal(15, box.Value);
            box.SelectAll();
            box.Type('1');
            // A lone 1 is below Minimum 10. It stays as text while Value keeps 15, until Leave
            // restores the text.
            Assert.Equal("1", box.Text);
            box.Leave();
            Assert.Equal("15", box.Text);

            // A Maximum below Minimum 10 pulls Minimum down to -60 and the value with it.
            box.Maximum = -60;
            Assert.Equal(-60, box.Minimum);
            Assert.Equal(-60, box.Value);

            int pastes = 0;
            box.ShortcutPaste += delegate { pastes++; };
            box.Key(Keys.Control | Keys.V);
            Assert.Equal(1, pastes);

            AssertOwnMenuOpens(box, box.ContextMenuKey);
            // The menu's paste item raises the same event as Ctrl+V, bringing pastes to 2.
            box.ContextMenuStrip.Items["tsmiPaste"].PerformClick();
            Assert.Equal(2, pastes);
        }
    }

    public class PaintedWidgetTests
    {
        /// <summary>
        /// Hosts the control on a throwaway form, so it has a parent and a window while Snapshot
        /// renders it.
        /// </summary>
        private static Bitmap Paint(Control Control)
        {
            using (Form form = new Form())
            {
                form.Controls.Add(Control);
                Bitmap shot = TestHelpers.Snapshot(Control);
                // The form disposes the controls it still holds; the test paints this one again.
                form.Controls.Remove(Control);
                return shot;
            }
        }

        /// <summary>
        /// Lists the ARGB value of every pixel, column by column, for checks that a colour appears
        /// anywhere.
        /// </summary>
        private static List<int> Pixels(Bitmap Shot)
        {
            List<int> pixels = new List<int>();
            for (int x = 0; x < Shot.Width; x++)
                for (int y = 0; y < Shot.Height; y++)
                    pixels.Add(Shot.GetPixel(x, y).ToArgb());
            return pixels;
        }

        /// <summary>Bounds of the dark (text) pixels.</summary>
        private static Rectangle Ink(Bitmap Shot)
        {
            // Starts with an inverted box so the first dark pixel sets all four edges. With no
            // dark pixel in a 120 by 120 shot, the result is FromLTRB(120, 120, 0, 0), with
            // negative width and height.
            int left = Shot.Width, top = Shot.Height, right = -1, bottom = -1;
            for (int x = 0; x < Shot.Width; x++)
                for (int y = 0; y < Shot.Height; y++)
                    if (Shot.GetPixel(x, y).GetBrightness() < 0.3)
                    {
                        left = Math.Min(left, x); right = Math.Max(right, x);
                        top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                    }
            // right and bottom are inclusive pixel indices, hence the +1 for FromLTRB's exclusive
            // edges.
            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// A 120 by 120 label with seven black Ms on white, aligned top left. The seven wide
        /// letters make the ink far longer than it is tall, which the direction checks rely on.
        /// </summary>
        private static ExtLabel Label(TextDrawingMode Mode)
        {
            ExtLabel label = new ExtLabel();
            label.Size = new Size(120, 120);
            label.BackColor = Color.White;
            label.ForeColor = Color.Black;
            label.TextAlign = ContentAlignment.TopLeft;
            label.Text = "MMMMMMM";
            label.TextDrawMode = Mode;
            return label;
        }

        [Fact]
        public void ExtLabelDrawsTextInItsDirection()
        {
            Rectangle horizontal = Ink(Paint(Label(TextDrawingMode.Horizontal)));
            Rectangle flipped = Ink(Paint(Label(TextDrawingMode.HorizontalFlipped)));
            Rectangle vertical = Ink(Paint(Label(TextDrawingMode.Vertical)));
            Rectangle verticalFlipped = Ink(Paint(Label(TextDrawingMode.VerticalFlipped)));

            // Horizontal text is more than twice as wide as it is tall and starts near the
            // top-left corner.
            Assert.True(horizontal.Width > 2 * horizontal.Height);
            Assert.True(horizontal.Top < 10 && horizontal.Left < 10);
            // Flipped text is turned half a turn, so its ink ends near the bottom-right corner,
            // beyond 110 of 120.
            Assert.True(flipped.Bottom > 110 && flipped.Right > 110);
            Assert.True(vertical.Height > 2 * vertical.Width);
            // Vertical text runs down the right edge from the top; flipped vertical text runs
            // along the left edge down to the bottom.
            Assert.True(vertical.Right > 110 && vertical.Top < 10);
            Assert.True(verticalFlipped.Height > 2 * verticalFlipped.Width);
            Assert.True(verticalFlipped.Left < 10 && verticalFlipped.Bottom > 110);

            // Left at its default alignment, MiddleLeft, the text stands at mid height.
            ExtLabel plain = new ExtLabel();
            plain.Size = new Size(120, 120);
            plain.BackColor = Color.White;
            plain.Text = "MMM";
            Rectangle middle = Ink(Paint(plain));
            Assert.True(middle.Top > 40 && middle.Bottom < 80 && middle.Left < 10);

            // Without colours of its own, the label takes its parent's.
            ExtLabel inherited = new ExtLabel();
            inherited.Size = new Size(120, 120);
            inherited.Text = "MMM";
            using (Form form = new Form())
            {
                form.BackColor = Color.Red;
                form.ForeColor = Color.Blue;
                form.Controls.Add(inherited);
                using (Bitmap shot = TestHelpers.Snapshot(inherited))
                {
                    // (110, 10) is far from the three letters, so it shows the inherited red
                    // background.
                    TestHelpers.AssertColor(Color.Red, shot.GetPixel(110, 10));
                    // At least one pixel must be exactly the inherited blue, not just an
                    // antialiased shade of it.
                    Assert.Contains(Color.Blue.ToArgb(), Pixels(shot));
                }
            }
        }

        [Fact]
        public void ExtLabelGradientAndBorderLines()
        {
            ExtLabel label = new ExtLabel();
            label.Size = new Size(100, 40);
            label.BackgroundDrawingMode = GradientPanel.BGDrawingMode.LinearGradient;
            label.LinGradientMode = LinearGradientMode.Horizontal;
            label.GradientColor1 = Color.Red;
            label.GradientColor2 = Color.Blue;
            label.BorderColor = Color.Lime;
            label.BorderWidth = 2;
            label.Border = BorderLines.Left | BorderLines.Bottom;
            label.BorderStyle = BorderStyle.FixedSingle;

            using (Bitmap shot = Paint(label))
            {
                // With a horizontal gradient, red dominates near the left edge and blue near the
                // right.
                Assert.True(shot.GetPixel(5, 10).R > 200 && shot.GetPixel(5, 10).B < 50);
                Assert.True(shot.GetPixel(94, 10).B > 200 && shot.GetPixel(94, 10).R < 50);
                // x 0 and y 39 are the outer left and bottom edges of the 100 by 40 label and are
                // drawn in lime. The right and top edges are not.
                TestHelpers.AssertColor(Color.Lime, shot.GetPixel(0, 20));
                TestHelpers.AssertColor(Color.Lime, shot.GetPixel(50, 39));
                Assert.NotEqual(Color.Lime.ToArgb(), shot.GetPixel(99, 20).ToArgb());
                Assert.NotEqual(Color.Lime.ToArgb(), shot.GetPixel(50, 0).ToArgb());
            }

            // With BorderStyle None the lines are not drawn, even though Border still holds Left
            // and Bottom, so the left edge shows the yellow background.
            label.BorderStyle = BorderStyle.None;
            label.BackgroundDrawingMode = GradientPanel.BGDrawingMode.Solid;
            label.BackColor = Color.Yellow;
            using (Bitmap shot = Paint(label))
            {
                TestHelpers.AssertColor(Color.Yellow, shot.GetPixel(0, 20));
            }
        }

        [Fact]
        public void GradientPanelPaintsSolidOrLinearGradient()
        {
            GradientPanel panel = new GradientPanel();
            panel.Size = new Size(100, 40);
            panel.BackColor = Color.Green;
            using (Bitmap shot = Paint(panel))
            {
                // The default drawing mode fills the panel with its BackColor.
                TestHelpers.AssertColor(Color.Green, shot.GetPixel(90, 30));
            }

            panel.BackgroundDrawingMode = GradientPanel.BGDrawingMode.LinearGradient;
            panel.GradientMode = LinearGradientMode.Vertical;
            panel.GradientColor1 = Color.White;
            panel.GradientColor2 = Color.Black;
            using (Bitmap shot = Paint(panel))
            {
                // A vertical gradient runs from GradientColor1 at the top to GradientColor2 at the
                // bottom.
                Assert.True(shot.GetPixel(50, 1).GetBrightness() > 0.9);
                Assert.True(shot.GetPixel(50, 38).GetBrightness() < 0.1);
            }

            // Without a back colour of its own, the panel takes its parent's.
            GradientPanel inherited = new GradientPanel();
            using (Form form = new Form())
            {
                form.BackColor = Color.Red;
                form.Controls.Add(inherited);
                using (Bitmap shot = TestHelpers.Snapshot(inherited))
                {
                    TestHelpers.AssertColor(Color.Red, shot.GetPixel(10, 10));
                }
            }
        }
    }

    public class BorderEditorTests
    {
        /// <summary>The drop-down service of a PropertyGrid; the user clicks the left bar of the selector.</summary>
        private class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            /// <summary>
            /// Answers only a request for the editor service, with itself; any other service gives
            /// null.
            /// </summary>
            public object GetService(Type ServiceType) { return ServiceType == typeof(IWindowsFormsEditorService) ? this : null; }
            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form Dialog) { return DialogResult.None; }

            /// <summary>
            /// Shows the selector in a borderless form, then clicks it 5 pixels from its left edge
            /// at mid height.
            /// </summary>
            public void DropDownControl(Control Selector)
            {
                using (Form dropDown = new Form())
                {
                    dropDown.FormBorderStyle = FormBorderStyle.None;
                    dropDown.StartPosition = FormStartPosition.Manual;
                    dropDown.Location = new Point(50, 50);
                    dropDown.Controls.Add(Selector);
                    dropDown.Show();
                    // Processes pending messages so the form and selector are created and laid out
                    // before the click.
                    Application.DoEvents();
                    // OnClick carries no coordinates, so the real cursor is placed on the spot to
                    // be clicked.
                    Cursor.Position = Selector.PointToScreen(new Point(5, Selector.Height / 2));
                    // OnClick is protected, so reflection calls it. Disposing the form afterwards
                    // also disposes the selector added to it.
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Selector, new object[] { EventArgs.Empty });
                }
            }
        }

        [Fact]
        public void PropertyGridEditsExtLabelBorderThroughTheDropDown()
        {
            ExtLabel label = new ExtLabel();
            label.Border = BorderLines.Top;
            PropertyDescriptor border = TypeDescriptor.GetProperties(label)["Border"];
            UITypeEditor editor = (UITypeEditor)border.GetEditor(typeof(UITypeEditor));

            Assert.IsType<BorderEditor>(editor);
            Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(null));
            // Without a service provider, EditValue hands the value back unchanged.
            Assert.Equal(BorderLines.Top, editor.EditValue(null, null, label.Border));

            // The click on the left bar adds Left to the existing Top. SetValue goes through the
            // property descriptor, as a PropertyGrid would.
            border.SetValue(label, editor.EditValue(null, new EditorService(), label.Border));
            Assert.Equal(BorderLines.Top | BorderLines.Left, label.Border);
        }
    }

    /// <summary>An input page of a program.</summary>
    public class NamePage : UserInputBase
    {
        /// <summary>
        /// The result OnConfirm gives back. The test expects false to keep the dialog open.
        /// </summary>
        public bool Accept = true;
        public int Confirms;

        public NamePage()
        {
            this.Title = "Enter a name";
            this.ConfirmButtonText = "Take";
            this.CancelButtonText = "Drop";
        }

        public override bool OnConfirm() { this.Confirms++; return this.Accept; }
        /// <summary>
        /// These expose the protected close and update paths, so tests can drive them as the page's
        /// own code would.
        /// </summary>
        public void Confirm() { this.OnConfirmClose(); }
        public void Cancel() { this.OnCancelClose(); }
        /// <summary>
        /// OnUpdateGUI makes the host pick up the new Title.
        /// </summary>
        public void Rename(string Title) { this.Title = Title; this.OnUpdateGUI(); }
    }

    public class InputContainerTests
    {
        [Fact]
        public void ShowHostsThePageAsAModalDialog()
        {
            NamePage page = null;
            Form shown = null;
            string[] texts = null;
            int[] bottoms = null;
            Button ok = null;
            Control clicked = null;
            // Armed before Show, which blocks until the dialog closes. Everything about the live
            // dialog is captured here and asserted after Show returns.
            Dialogs.WhenShown(delegate(Form dialog)
            {
                shown = dialog;
                // Show<T> creates the page itself, so the test fetches it from the dialog.
                page = Dialogs.Find<NamePage>(dialog, p => true);
                page.Rename("Renamed");
                // The OK and cancel buttons are told apart by TabIndex 1 and 2.
                ok = Dialogs.Find<Button>(dialog, b => b.TabIndex == 1);
                texts = new[] { dialog.Text, ok.Text, Dialogs.Find<Button>(dialog, b => b.TabIndex == 2).Text };
                // The page lies above the buttons, whole, and a click on OK reaches OK.
                bottoms = new[] { Dialogs.Find<Panel>(dialog, b => b.Dock == DockStyle.Bottom).Top, page.Bottom };
                clicked = Dialogs.At(dialog, ok);
                // The refused confirm leaves the dialog open; the accepted one closes it with OK.
                // OnConfirm therefore runs twice.
                page.Accept = false;
                page.Confirm();
                page.Accept = true;
                page.Confirm();
            });

            NamePage result;
            Assert.Equal(DialogResult.OK, InputContainer.Show<NamePage>(out result));

            Assert.Same(page, result);
            // The dialog title follows Rename, and the buttons carry the page's texts.
            Assert.Equal(new[] { "Renamed", "Take", "Drop" }, texts);
            // The bottom-docked panel starts exactly where the page ends.
            Assert.Equal(bottoms[0], bottoms[1]);
            Assert.Same(ok, clicked);
            Assert.NotNull(shown.Icon);
            Assert.Equal(2, result.Confirms);
        }

        [Fact]
        public void ButtonsAndCancelCloseTheDialog()
        {
            // Take closes with OK and Drop with Cancel, and the page's own Cancel also gives
            // Cancel.
            NamePage page = new NamePage();
            Dialogs.WhenShown(dialog => Dialogs.Find<Button>(dialog, b => b.Text == "Take").PerformClick());
            Assert.Equal(DialogResult.OK, InputContainer.Show(page));

            Dialogs.WhenShown(dialog => Dialogs.Find<Button>(dialog, b => b.Text == "Drop").PerformClick());
            Assert.Equal(DialogResult.Cancel, InputContainer.Show(new NamePage()));

            Dialogs.WhenShown(dialog => Dialogs.Find<NamePage>(dialog, p => true).Cancel());
            Assert.Equal(DialogResult.Cancel, InputContainer.Show(new NamePage()));
        }
    }
}
