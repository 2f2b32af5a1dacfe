/*
 * Limits a single-line text box to one whole number between Minimum and Maximum and keeps the
 * shown text and the integer m_Value in step. Every text change goes through OnTextChanged, which
 * parses with ParseTextAndSetValue and ValidateAndSetValue and writes back the last accepted text,
 * kept in m_OldText, if the new text fails (a number below Minimum, which more digits may still
 * bring into range, only when the focus leaves). A new value raises ValueChanged. The Value setter
 * and the arrow keys work the other way round: they validate the integer first and then write its
 * string to the base text. MaxLength and MaxNumberOfDigits are set together, keeping one
 * character for a sign.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    /// <summary>
    /// UpDownIntegerBox class.
    /// <para>Numeric updown control class derived from the windows TextBox class. This class dosen't</para>
    /// <para>have the bugs of the windows NumericUpDown class.
    /// The up and down arrow keys, if intercepted, increase and decrease the integer by 'Increment'.</para>
    /// </summary>
    public class IntegerBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// The minimum value of the box.
        /// </summary>
        private int m_Minimum;
        /// <summary>
        /// The maximum value of the box.
        /// </summary>
        private int m_Maximum = 100;
        /// <summary>
        /// Keeps track of the last value for undo purposes.
        /// </summary>
        private string  m_OldText = "0";
        /// <summary>
        /// Keeps track of the current value.
        /// </summary>
        private int m_Value;   
        /// <summary>
        /// Indicates wether the down and up arrow keys increase or decrease the contents of the box or not.
        /// </summary>
        private bool m_InterceptArrowKeys = true;
        /// <summary>
        /// The maximum number of digits of the contents of the IntegerBox.
        /// Constrained by the maximum number of digits of a nonnegative integer which is 10.
        /// </summary>
        private int m_MaxNumberOfDigits = 10;
        /// <summary>
        /// An integer increment.
        /// </summary>
        private int m_Increment = 1;

        /// <summary>
        /// Context menu parts created and wired in Initialize. The strip becomes this control's
        /// ContextMenuStrip.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmsMenue;
        private System.Windows.Forms.ToolStripMenuItem tsmiUndo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
        private System.Windows.Forms.ToolStripMenuItem tsmiPaste;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tsmiSelectAll;


        /// <summary>
        /// Event raised if contents of IntegerBox changes.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public event System.EventHandler ValueChanged;

        /// <summary>
        /// Event raised if max. number digits are reached.
        /// </summary>
        public event System.EventHandler MaxNumberOfDigitsReached;

        /// <summary>
        /// Event raised on Keyboard-CTRL-C. 
        /// </summary>
        public event System.EventHandler ShortcutCopy;
        /// <summary>
        /// Event raised on Keyboard-CTRL-V. 
        /// </summary>
        public event System.EventHandler ShortcutPaste;

        /// <summary>
        /// Constructor. Initial values will become set.
        /// </summary>
        public IntegerBox()
        {
            // Builds the menu and sets the starting text, length limit and right alignment.
            Initialize();
        }
        #region IntegerBox Properties

        /// <summary>
        /// Gets a value that indicates whether this control is a multiline textbox. Setting it is not supported.
        /// </summary>
        public override bool Multiline
        {
            get
            {
                return base.Multiline;
            }
            set
            {
                // Any assignment throws, even false, so the box stays single-line.
                throw new NotImplementedException("In the IntegerBox Control, the Multiline.Set property is not implemented!");
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of characters that can be entered in the text box.
        /// </summary>
        /// <exception cref=" System.ArgumentOutOfRangeException">the assigned value is less than 1, or greater than 11.</exception>
        [DefaultValue(11)]
        [Localizable(true)]
        public override int MaxLength
        {
            get
            {
                return base.MaxLength;
            }
            set
            {
                // MaxLength counts characters and MaxNumberOfDigits counts digits, and the gap of
                // one leaves room for a leading sign. MaxLength 11 gives 10 digits, enough for
                // "-2147483648". Values outside 1 to 11 throw before anything changes.
                if (value < 1)
                {
                    throw new System.ArgumentOutOfRangeException("MaxLength", value, "The value assigned to the property is less than 1.");
                }
                else if (value > 11)
                {
                    throw new System.ArgumentOutOfRangeException("MaxLength", value, "The value assigned to the property is greater than 11.");
                }
                else
                {
                    base.MaxLength = value;
                    this.m_MaxNumberOfDigits = value - 1;
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of digits that can be entered in the text box. 
        /// <para>The value is constrained to 0 &lt;= m_MaxNumberOfDigits &lt;= 10.</para>
        /// </summary>
        /// <exception cref=" System.ArgumentOutOfRangeException">the assigned value is less than 0, or greater than 10.</exception>
        [DefaultValue(10)]
        [Localizable(true)]
        public int MaxNumberOfDigits
        {
            get{ return m_MaxNumberOfDigits; }
            set
            {
                // Kept in 0 to 10 because an Int32 has at most ten digits. Setting 3 makes
                // MaxLength 4, so "-999" fits but a fourth digit cannot be typed.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("MaxLength", value, "The value assigned to the property is less than 0.");
                }
                else if (value > 10)
                {
                    throw new System.ArgumentOutOfRangeException("MaxLength", value, "The value assigned to the property is greater than 11.");
                }
                this.m_MaxNumberOfDigits = value;
                base.MaxLength = value + 1;
            }
        }

       /// <summary>
       /// Gets or sets the value of the IntegerBox that increments or decrements the contents of the box.
       /// </summary>
       /// <exception cref=" System.ArgumentOutOfRangeException">the assigned value is less than or equal to zero.</exception>
       [DefaultValue(1)]
        public int Increment
        {
            get
            {
                return m_Increment;
            }
            set
            {
                // Only positive steps are accepted, so UpButton always moves up and DownButton
                // always moves down. Zero or a negative value throws and keeps the old increment.
                if (value > 0)
                {
                    m_Increment = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Increment", value, "The assigned value is not a positive number."); 
                }
            }
        }

        /// <summary>
        /// Indicates wether the down and up arrow keys increase or decrease the contents of the box or not.
        /// </summary>
        [DefaultValue(true)]
        public bool InterceptArrowKeys
        {
            get{ return m_InterceptArrowKeys; }
            // When false, DownButton and UpButton return at once and OnKeyDown leaves the Up and
            // Down keys to the text box.
            set{ m_InterceptArrowKeys = value; }
        }

     	/// <summary>
		/// The maximum value of the box. Lowers the minimum and the current value if they exceed it.
		/// </summary>
		/// <value>The maximum value allowable in the box.</value>
		[DefaultValue(100)]
		[RefreshProperties(RefreshProperties.All)]
		public int Maximum
		{
			get
			{
				return m_Maximum;
			}
			set
			{               
				// The new maximum is stored first so the clamps below see it. With Minimum 10 and
				// Value 50, setting Maximum 5 lowers Minimum to 5 and then assigns Value 5 through
				// the Value setter, which passes validation and rewrites the text.
				m_Maximum = value;
				if(m_Minimum>value)
				{
					m_Minimum = value;
				}
				if(Value>value)
				{
					Value = value;
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// The minimum value of the box. Raises the maximum and the current value if they fall below it.
		/// </summary>
		/// <value>The minimum value allowable in the box.</value>
		[DefaultValue(0)]
        [RefreshProperties(RefreshProperties.All)]
		public int Minimum
		{
			get
			{
				return m_Minimum;
			}
			set
			{
				// Works like Maximum in mirror: storing the minimum and raising the maximum first
				// lets Value be lifted to the new minimum without ValidateAndSetValue throwing.
				// Setting Minimum 200 while Maximum is 100 and Value is 0 gives Maximum 200 and
				// Value 200.
				m_Minimum = value;
				if(m_Maximum<value)
				{
                    m_Maximum = value;
				}
				if(Value<value)
				{
					Value = value;
				}
				this.Invalidate();
			}
		}

        ///<summary>
        ///Gets or sets the contents of the IntegerBox control. The default is '0'.
        ///A text that is no integer within Minimum and Maximum is ignored.
        ///</summary>
        ///<value>A System.String value representing the contents of the IntegerBox control.</value>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("0")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // validate the text in the box
                bool validated = this.ParseTextAndSetValue(value);
                // Text that is not an integer in range, or is null, is dropped silently and the
                // box keeps its content. Valid text has already set m_Value, and writing base.Text
                // then runs OnTextChanged, which parses it again and records it in m_OldText.
                if (validated)
                {
                    base.Text = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value currently contained in the IntegerBox.
        /// </summary>
        [Bindable(true)]
        [DefaultValue(0)]
        public int Value
        {
            get{ return m_Value; }
            set
            {
                // Unlike Text, an out-of-range Value is not ignored: ValidateAndSetValue throws
                // ArgumentOutOfRangeException and m_Value and the text stay unchanged. On success
                // the text is rewritten in plain form, so typed "+007" becomes "7".
                bool validated = ValidateAndSetValue(value);
                if (validated)
                {
                    base.Text = m_Value.ToString();
                    Invalidate();
                }
            }
        }
        #endregion
        #region IntegerBox Methods

        /// <summary>
        /// Decreases the value by Increment, if the result is not less than minimum.
        /// </summary>
        public void DownButton()
        {
            // Returns without change while arrow keys are not intercepted, even when called from
            // code.
            if (!m_InterceptArrowKeys)
            {
                return;
            }
            // A step below Minimum is refused whole, not clamped. With Minimum 0, Value 3 and
            // Increment 5, the candidate -2 fails and Value stays 3.
            long candidate = ((long)m_Value - m_Increment);
            if (candidate >= m_Minimum)
            {
                Value = (int)candidate;
            }
        }
        /// <summary>
        /// Increases the value by Increment, if the result is not greater than maximum.
        /// </summary>
        public void UpButton()
        {
            if (!m_InterceptArrowKeys)
            {
                return;
            }
            // A step above Maximum is also refused rather than clamped. With Maximum 100, Value 98
            // and Increment 5, the candidate 103 fails and Value stays 98.
            long candidate = (long)m_Value + m_Increment;
            if (candidate <= m_Maximum)
            {
                Value = (int)candidate;
            }
        }
        /// <summary>
        /// Returns a string containing the contents of the box.
        /// </summary>
        /// <returns>String object.</returns>
        public override string ToString()
        {
            // Returns the validated integer, not base.Text, so a typed sign or leading zeros are
            // left out: "+05" gives "5".
            return m_Value.ToString();
        }

        /// <summary>
        /// Disposes the context menu with the box.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.cmsMenue.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region IntegerBox Private Methods

        /// <summary>
        /// Adds the menu items while layout is suspended, then resumes layout once the menu and the
        /// default settings are in place.
        /// </summary>
        private void Initialize()
        {
            this.cmsMenue = new System.Windows.Forms.ContextMenuStrip();
            this.tsmiUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsMenue.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmsMenue
            // 
            this.cmsMenue.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiUndo,
            this.toolStripSeparator1,
            this.tsmiCopy,
            this.tsmiPaste,
            this.toolStripSeparator2,
            this.tsmiSelectAll});
            this.cmsMenue.Name = "cmsMenue";
            this.cmsMenue.Size = new System.Drawing.Size(153, 148);
            // 
            // tsmiUndo
            // 
            this.tsmiUndo.Name = "tsmiUndo";
            this.tsmiUndo.Size = new System.Drawing.Size(152, 22);
            this.tsmiUndo.Text = "Undo";
            this.tsmiUndo.Click += new System.EventHandler(this.tsmiUndo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // tsmiCopy
            // 
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.Size = new System.Drawing.Size(152, 22);
            this.tsmiCopy.Text = "Copy";
            this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
            // 
            // tsmiPaste
            // 
            this.tsmiPaste.Name = "tsmiPaste";
            this.tsmiPaste.Size = new System.Drawing.Size(152, 22);
            this.tsmiPaste.Text = "Paste";
            this.tsmiPaste.Click += new System.EventHandler(this.tsmiPaste_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // tsmiSelectAll
            // 
            this.tsmiSelectAll.Name = "tsmiSelectAll";
            this.tsmiSelectAll.Size = new System.Drawing.Size(152, 22);
            this.tsmiSelectAll.Text = "SelectAll";
            this.tsmiSelectAll.Click += new System.EventHandler(this.tsmiSelectAll_Click);
            // 
            this.ContextMenuStrip = cmsMenue;
            // A default ContextMenu (Mono's text box has one) would win over the widget's menu.
            this.ContextMenu = null;
            // These assignments go through the overrides. "0" passes the starting range of 0 to
            // 100 and becomes m_OldText, and MaxLength 11 sets MaxNumberOfDigits to 10.
            this.Text = "0";
            this.Width = 70;
            this.MaxLength = 11;
            this.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.cmsMenue.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private void tsmiUndo_Click(object sender, EventArgs e)
        {
            // Uses the text box's own undo. The restored text then passes through OnTextChanged
            // like any other edit and is replaced by the last accepted text if it fails.
            this.Undo();
        }

        private void tsmiCopy_Click(object sender, EventArgs e)
        {
            // A ShortcutCopy subscriber takes over copying entirely. Only without one does the
            // menu put the whole text, not just the selection, on the clipboard.
            if (ShortcutCopy != null)
            {
                ShortcutCopy(this, new EventArgs());
            }
            else
            {
                Clipboard.SetText(this.Text);
            }
        }

        private void tsmiPaste_Click(object sender, EventArgs e)
        {
            // A ShortcutPaste subscriber takes over pasting entirely. Otherwise the clipboard text
            // replaces the whole content through the Text setter, so anything that is not an
            // integer in range is ignored and the value stays.
            if (ShortcutPaste != null)
            {
                ShortcutPaste(this, new EventArgs());
            }
            else
            {
                this.Text = Clipboard.GetText();
            }
        }

        private void tsmiSelectAll_Click(object sender, EventArgs e)
        {
            this.SelectAll();
        }

        /// <summary>
        /// Handles key events for IntegerBox.
        /// <para>Allowed key events:</para>
        /// <list type="bullet">
        /// <item><description> '0-9' for digit input,</description></item>
        /// <item><description> 'ArrowUp' for increment,</description></item>
        /// <item><description> 'ArrowDn' for decrement,</description></item>
        /// <item><description> 'BackSpace' to delete entries.</description></item>
        /// </list>
        /// Relayed ToString method contains value.
        /// </summary>
        /// <param name="e">Event data.</param>
        /// <remarks>
        /// IntegerBox increments and decrements the contents by 'Increment'.
        /// </remarks>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and Down step the value through UpButton and DownButton and are marked handled
            // while InterceptArrowKeys is set. Ctrl+C and Ctrl+V are only taken over when a
            // subscriber exists, and Ctrl+X is marked handled. Every branch then calls the base, so KeyDown subscribers still
            // see the key.
            if (e.KeyCode == Keys.Down)
            {
                this.DownButton();
                e.Handled = m_InterceptArrowKeys;
            }
            else if (e.KeyCode == Keys.Up)
            {
                this.UpButton();
                e.Handled = m_InterceptArrowKeys;
            }
            else if (e.Control && e.KeyCode == Keys.C && ShortcutCopy != null)
            {
                this.OnShortcutCopy(new System.EventArgs());
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.V && ShortcutPaste != null)
            {
                this.OnShortcutPaste(new System.EventArgs());
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.X)
            {
                // Disable CTRL-X
                e.Handled = true;
            }
            else
            {
                // Other keys reach the text box: digits, Backspace, and Ctrl+C or Ctrl+V without a
                // subscriber. Any text they produce is checked afterwards in OnTextChanged.
                e.Handled = false;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Handles key events for IntegerBox.
        /// <para>Allowed key events:</para>
        /// <list type="bullet">
        /// <item><description> '0-9' for digit input,</description></item>
        /// </list>
        /// Relayed ToString method contains value.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Raises the LostFocus event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            // A number left below Minimum gives way to the last accepted text.
            if (base.Text != this.m_OldText)
            {
                base.Text = this.m_OldText;
            }
            base.OnLostFocus(e); 
        }

        /// <summary>
        /// Raises the ValueChanged event. It is called whenever the ValueChanged event is fired.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        ///<summary>
        ///Raises the MaxNumberOfDigitsReached event. It is called whenever the maximum number of digits
        ///event is fired.
        ///</summary>
        ///<param name="e">Event data.</param>
        protected virtual void OnMaxNumberOfDigitsReached(EventArgs e)
        {
            if (MaxNumberOfDigitsReached != null)
            {
                MaxNumberOfDigitsReached(this, e);
            }
        }
        ///<summary>
        ///Raises the ShortcutCopy event. It is called whenever the ShortcutCopy event is fired.
        ///</summary>
        ///<param name="e">Event data.</param>
        protected virtual void OnShortcutCopy(EventArgs e)
        {
            if (this.ShortcutCopy != null)
            {
                this.ShortcutCopy(this, e);
            }
        }
        ///<summary>
        ///Raises the ShortcutPaste event. It is called whenever the ShortcutPaste event is fired.
        ///</summary>
        ///<param name="e">Event data.</param>
        protected virtual void OnShortcutPaste(EventArgs e)
        {
            if (this.ShortcutPaste != null)
            {
                this.ShortcutPaste(this, e);
            }
        }

        /// <summary>
        /// Updates the value if Text passes the test and raises the TextChanged event;
        /// raises MaxNumberOfDigitsReached event if number of digits reaches the maximum.
        /// Restores the previous text if the test fails.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Every change of the text is parsed here, whether by typing, pasting, undo or code. A
            // parse failure or an out-of-range value writes the last accepted text back through
            // base.Text, which raises this handler again with that text, so subscribers only see
            // TextChanged for accepted text.
            bool validated = ParseTextAndSetValue(Text);
            if (validated)
            {
                // Counts the digits of the absolute value, so a minus sign does not count. With
                // MaxNumberOfDigits 3, both 125 and -125 give "125", length 3, and raise
                // MaxNumberOfDigitsReached. The event fires on each accepted change while the
                // count stays at or above the limit.
                if (Math.Abs(m_Value).ToString().Length >= this.MaxNumberOfDigits)
                {
                    OnMaxNumberOfDigitsReached(e);
                }
                // m_OldText is only updated after a successful parse, so it holds the last
                // accepted text that the restore below writes back.
                this.m_OldText = base.Text;
                base.OnTextChanged(e);
            }
            else
            {
                // A number from 0 up below Minimum with fewer than MaxNumberOfDigits digits may be
                // the start of a valid one, e.g. "1" of "15" with Minimum 10: it stays, with
                // m_Value unchanged, until the focus leaves.
                int candidate;
                if (!(System.Int32.TryParse(Text, System.Globalization.NumberStyles.AllowLeadingSign, null, out candidate)
                    && candidate >= 0 && candidate < m_Minimum && candidate.ToString().Length < this.MaxNumberOfDigits))
                {
                    base.Text = this.m_OldText;
                }
            }
        }

        /// <summary>
        /// Parses the input string Text, validates and assigns it to m_Value. 
        /// If Text represents an invalid number, m_Value stays unchanged.
        /// ValidateAndSetValue fires the ValueChanged event for a new value.
        /// </summary>
        /// <param name="Text">Input string</param>
        /// <returns>True if successful, false otherwise.</returns>
        protected bool ParseTextAndSetValue(string Text)
        {
            bool succeeded = false;
            int candidate=0;
            
            // Only AllowLeadingSign is set, so "-12" and "+12" parse. Spaces, thousands
            // separators, decimals and an empty string fail, and the current culture supplies the
            // sign symbols.
            System.Globalization.NumberStyles styles = new System.Globalization.NumberStyles();
            styles |= System.Globalization.NumberStyles.AllowLeadingSign;

            try
            {
                // The catch below turns every failure into false. That covers FormatException for
                // bad text, OverflowException beyond Int32, ArgumentNullException for null, and
                // the ArgumentOutOfRangeException that ValidateAndSetValue throws outside Minimum
                // to Maximum. m_Value only changes when validation passes.
                candidate = System.Int32.Parse(Text, styles);
                succeeded = ValidateAndSetValue(candidate);
            }
            catch (System.Exception)
            {
                // Intentionally left blank.
            } //End of parse attempt.
            return succeeded;
        }

        /// <summary>
        /// Validates and assigns the input value to m_Value; a new value raises ValueChanged.
        /// </summary>
        /// <param name="Value">Input integer.</param>
        /// <returns>Success value.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If the assigned value is less than the minimum or greater than the maximum.
        /// </exception>
        protected bool ValidateAndSetValue(int Value)
        {
            bool succeeded = false;
            // Despite the bool result this never returns false: an out-of-range value throws
            // before m_Value is touched. The Value setter passes that exception on, while
            // ParseTextAndSetValue catches it. Bounds are inclusive, so with a range of 0 to 100
            // both 0 and 100 are stored.
            if (Value > m_Maximum)
            {
                throw new System.ArgumentOutOfRangeException("Value", Value, "The assigned value is greater than the IntegerBox.Maximum property value."); 
            }
            if (Value < m_Minimum)
            {
                throw new System.ArgumentOutOfRangeException("Value", Value, "The assigned value is less than the IntegerBox.Minimum property value.");
            }            
            bool changed = (m_Value != Value);
            m_Value = Value;
            succeeded = true;
            if (changed)
            {
                OnValueChanged(new EventArgs());
            }
            return succeeded;
        }

        #endregion
    }
 }
