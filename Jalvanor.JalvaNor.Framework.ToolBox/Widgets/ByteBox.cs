/*
 * Provides a text box that holds a single byte between Minimum and Maximum. Every text change,
 * typed or assigned, passes through OnTextChanged, which parses it with ParseTextAndSetValue.
 * Valid text updates m_Value and is remembered in m_OldText, while invalid text is replaced by
 * m_OldText (a number below Minimum, which more digits may still bring into range, only when the
 * focus leaves). The Value, Text, Minimum and Maximum setters all lead into ValidateAndSetValue,
 * which throws on out-of-range input and raises ValueChanged when the value changes. Arrow keys
 * step the value by Increment, and copy, paste and the period key can be redirected to events
 * instead of the normal text box behaviour.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;




namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
	public class ByteBox : TextBox
	{
		private byte m_Minimum = 0;

		private byte m_Value;

		private System.Windows.Forms.ContextMenuStrip cmsMenue;
		private System.Windows.Forms.ToolStripMenuItem tsmiUndo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
		private System.Windows.Forms.ToolStripMenuItem tsmiPaste;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem tsmiSelectAll;



		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler ValueChanged;

		
		public event EventHandler ThreeDigitsEntered;
		
		public event EventHandler ShortcutCopy;
		
		public event EventHandler ShortcutPaste;


		private bool m_InterceptArrowKeys = true;

		private byte m_Increment = 1;

		private byte m_Maximum = 255;

		/// <summary>
		/// Last text that parsed and passed validation. OnTextChanged restores it when an edit is
		/// rejected.
		/// </summary>
		private string m_OldText = "0";



		public ByteBox	() : base ()
		{
			Initialize ();
		}
		
		
		[Description ("Text")]
		public override bool Multiline 
		{
			get 
			{ 
				return base.Multiline; 
			}
			set 
			{
				// Any assignment throws, so the box stays single-line.
				throw new NotImplementedException ("In the ByteBox Control, the Multiline.Set property is not implemented!");
			}
		}  

		
		[DefaultValue (3)]
		[Localizable (true)]
		public override int MaxLength 
		{
			get 
			{ 
				return base.MaxLength; 
			}
			// Only 1 to 3 characters are accepted, which is enough for 0 through 255. Any other
			// value throws before base.MaxLength changes.
			set 
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException ("MaxLength", value, "The value assigned to the property is less than 1.");
				}

				if (value > 3)
				{
					throw new ArgumentOutOfRangeException ("MaxLength", value, "The value assigned to the property is greater than 3.");
				}
				
				base.MaxLength = value; 
			}
		} 

		

		
		
		
		[DefaultValue (1)]
		public byte Increment 
		{
			get 
			{ 
				return m_Increment; 
			}
			set 
			{
				// Zero is rejected with an exception. Because the type is byte, every other value
				// passes.
				if (value > 0) 
				{
					m_Increment = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException ("Increment", value, "The assigned value is not a positive number.");
				}
			}
		} 


		
		
		[DefaultValue (true)]
		public bool InterceptArrowKeys
		{
			get
			{
				return m_InterceptArrowKeys;
			}
			set
			{
				m_InterceptArrowKeys = value;
			}
		}


		
		

		[RefreshProperties (RefreshProperties.All)]
		[DefaultValue (255)]
		public byte Maximum 
		{
			get 
			{  
				return m_Maximum; 
			}

			set 
			{
				// Lowering Maximum below Minimum or below Value drags both down with it, so
				// Minimum <= Value <= Maximum still holds afterwards. Value is assigned through
				// its setter, which validates against the new Maximum and rewrites the text.
				m_Maximum = value;

				if (m_Minimum > value)
				{
					m_Minimum = value;
				}

				if (Value > value)
				{
					Value = value;
				}

				Invalidate ();
			}
		}



		

		[RefreshProperties (RefreshProperties.All)]
		[DefaultValue (0)]
		public byte Minimum 
		{
			get 
			{  
				return m_Minimum;  
			}

			set 
			{
				// Mirrors Maximum: raising Minimum above Maximum or above Value pushes both up to
				// it.
				m_Minimum = value;

				if (m_Maximum < value)
				{
					m_Maximum = value;
				}

				if (Value < value)
				{
					Value = value;
				}

				Invalidate ();
			}
		} 


		[Bindable (false)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[DefaultValue ("0")]
		public override string Text 
		{
			get 
			{ 
				return base.Text; 
			}
			
			set 
			{
				// Text is stored only when it parses to an in-range byte; otherwise the assignment
				// is silently ignored. Storing it runs OnTextChanged, which parses it again and
				// updates m_OldText.
				if (ParseTextAndSetValue (value))
				{
					base.Text = value;
					Invalidate ();
				}
			}
		} 


		[Bindable (true)]
		[DefaultValue (0)]
		public byte Value 
		{
			get 
			{
				return m_Value;
			}
			
			set 
			{
				// ValidateAndSetValue throws for a value outside Minimum to Maximum, so an
				// out-of-range assignment leaves value and text unchanged and passes the exception
				// to the caller. On success the rewritten text also goes through OnTextChanged.
				if (ValidateAndSetValue (value))
				{
					base.Text = m_Value.ToString(); 
					Invalidate ();
				}
			}
		}



		// These functions may be called from the code to behave similiar 
		// to a mouse click on a spinner control.
		public void DownButton () 
		{
			if (m_InterceptArrowKeys == false)
			{
				// If this user control is not allowed to handle a keyboard arrow 
				// event by itself, it does not matter how it was called.

				return;
			}

			// The subtraction is done in int. With Value 5 and Increment 10 the result is -5 and
			// Convert.ToByte throws, so nothing changes. With Minimum 3 and Value 5, a step of 1
			// gives 4 and is kept, while a step of 3 gives 2 and is dropped rather than clamped.
			try
			{ 
				// Calculate the decremented value. 
				byte tmpByte = Convert.ToByte (m_Value - m_Increment);
				// Verify the calculated value against the boundaries.
				if (tmpByte >= m_Minimum)
				{
					Value = tmpByte; 
				}
			}
			catch (Exception)
			{
				// The calculated value is out of the byte range; the value stays unchanged.
			}
		}


		public void UpButton () 
		{
			if (m_InterceptArrowKeys == false)
			{
				// If this user control is not allowed to handle a keyboard arrow 
				// event by itself, it does not matter how it was called.
				return;
			}

			// Works like DownButton in the other direction. With Value 250 and Increment 10, the
			// sum of 260 makes Convert.ToByte throw, and a result above Maximum is dropped rather
			// than clamped.
			try
			{ 
				// Calculate the incremented value. 
				byte tmpByte = Convert.ToByte (m_Value + m_Increment);
				// Verify the calculated value against the boundaries.
				if (tmpByte <= m_Maximum)
				{
					Value = tmpByte; 
				}
			}
			catch (Exception)
			{
				// The calculated value is out of the byte range; the value stays unchanged.
			}
		}


		public override string ToString () 
		{
			return m_Value.ToString ();
		}


		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				cmsMenue.Dispose ();
			}
			base.Dispose (disposing);
		}

		
		
		
		
		
		private void Initialize ()
		{
			// Builds the context menu that replaces the standard text box menu. Its items are
			// wired to the handlers below, and the method then sets the initial text, width,
			// length limit and right alignment.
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
			// this
			// 
			this.ContextMenuStrip = this.cmsMenue;
			// A default ContextMenu (Mono's text box has one) would win over the widget's menu.
			this.ContextMenu = null;
			// Assigned through the overridden setter, so the text is parsed and m_Value becomes 0
			// before MaxLength is applied.
			Text = "0";
			this.Width = 30;
			this.MaxLength = 3;
			this.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.cmsMenue.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void tsmiUndo_Click(object sender, EventArgs e)
		{
			this.Undo();
		}

		private void tsmiCopy_Click(object sender, EventArgs e)
		{
			if (ShortcutCopy != null)
			{
				// When a ShortcutCopy handler is attached, it takes over copying entirely;
				// otherwise the current text goes to the clipboard.
				ShortcutCopy (this, new EventArgs ());
			}
			else if (Text.Length > 0)
			{
				// The clipboard takes no empty text; a cleared box copies nothing.
				Clipboard.SetText(Text);
			}
		}

		private void tsmiPaste_Click(object sender, EventArgs e)
		{
			if (ShortcutPaste != null)
			{
				ShortcutPaste (this, new EventArgs ());
			}
			else
			{
				// Pasted text goes through the Text setter and is ignored unless it parses to an
				// in-range byte. An empty clipboard counts as 0.
				this.Text = Clipboard.GetText();
			}
		}
		
		private void tsmiSelectAll_Click(object sender, EventArgs e)
		{
			this.SelectAll();
		}
		

		protected override void OnKeyDown (KeyEventArgs e)
		{
			// Up and Down step the value and, while InterceptArrowKeys is set, are marked handled.
			// The period key raises ThreeDigitsEntered, the same event a completed three-digit
			// entry raises.
			if (e.KeyCode == Keys.Down)
			{
				DownButton ();
				e.Handled = m_InterceptArrowKeys;
			}
			else if (e.KeyCode == Keys.Up)
			{
				UpButton ();
				e.Handled = m_InterceptArrowKeys;
			}
			else if (e.KeyCode == Keys.OemPeriod)
			{
				OnThreeDigitsEntered (new EventArgs ());
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.C && ShortcutCopy != null)
			{
				OnShortcutCopy (new EventArgs ());
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			else if (e.Control && e.KeyCode == Keys.V && ShortcutPaste != null)
			{
				OnShortcutPaste (new EventArgs ());
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			else if (e.Control && e.KeyCode == Keys.X)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			else
			{
				e.Handled = false;
			}
		
			base.OnKeyDown (e);
		}
		

		protected override void OnKeyUp (System.Windows.Forms.KeyEventArgs e)
		{
			
			// The matching key-up events are marked handled too. base.OnKeyUp runs only for other
			// keys, so KeyUp subscribers never see these combinations.
			if (e.Control && e.KeyCode == Keys.C && ShortcutCopy != null)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			else if (e.Control && e.KeyCode == Keys.V && ShortcutPaste != null)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
			else if (e.Control && e.KeyCode == Keys.X) 
			{
				e.Handled = true;
			}
			else
			{
				base.OnKeyUp (e);
			}
		
		}


		protected override void OnLostFocus (EventArgs e)
		{
			// A number left below Minimum gives way to the last accepted text.
			if (base.Text != m_OldText)
			{
				base.Text = m_OldText;
			}
			base.OnLostFocus (e);
		}


		protected virtual void OnValueChanged (EventArgs e)
		{
			if (ValueChanged != null)
			{
				ValueChanged (this, e);
			}
		}


		protected virtual void OnThreeDigitsEntered (EventArgs e)
		{
			if (ThreeDigitsEntered != null)
			{
				ThreeDigitsEntered (this, e);
			}
		}


		protected virtual void OnShortcutCopy (EventArgs e)
		{
			if (ShortcutCopy != null)
			{
				ShortcutCopy (this, e);
			}
		}
		
		
		protected virtual void OnShortcutPaste (EventArgs e)
		{
			if (ShortcutPaste != null)
			{
				ShortcutPaste (this, e);
			}
		}
		

		
		
		
		// The OnTextChanged call back is the main control of this class.
		protected override void OnTextChanged(System.EventArgs e)
		{
			// The string in Text will be tested to see if it can become the new m_Value. 
			if (ParseTextAndSetValue (base.Text)) 
			{
				// The string in Text will be tested to see if it has 3 digits. 
				if (base.Text.Length >= 3) 
				{
					// The user shall be notified that the entry is complete.
					OnThreeDigitsEntered (e);
					// The Text will be truncated to avoid entering 4th digits.
					base.Text = base.Text.Substring (0, 3);
				}
				// This value is later used to prevent any invalid user editing. 
				// TextBox editing such as copy, paste, cut, drag and drop are intercepted.
				m_OldText = base.Text;

				// TextChanged listeners are notified only for accepted text. A rejected edit
				// instead assigns m_OldText to base.Text, which runs this method again with text
				// that parses. For example, typing 1, 2 and 5 raises ThreeDigitsEntered once the
				// text reads 125.
				base.OnTextChanged (e);
			}
			else 
			{
				// A number below Minimum that is shorter than MaxLength may be the start of a valid
				// one, e.g. "1" of "15" with Minimum 10: it stays, with m_Value unchanged, until
				// the focus leaves.
				byte tmpByte;
				if (!(byte.TryParse (base.Text, System.Globalization.NumberStyles.None, null, out tmpByte) && tmpByte < m_Minimum && base.Text.Length < MaxLength))
				{
					// Overwriting any invalid changes with the last saved value.
					base.Text = m_OldText;
				}
			}		
		}
		

		
		
		
		
		
		/// <summary>
		/// Empty or null text counts as 0. NumberStyles.None accepts digits only, so signs, spaces
		/// and separators fail. Numbers above 255 fail in byte.Parse, and values outside Minimum to
		/// Maximum make ValidateAndSetValue throw. Every failure is caught and reported as false
		/// with m_Value unchanged. On success m_Value is already updated before the caller stores
		/// the text.
		/// </summary>
		protected bool ParseTextAndSetValue (string Text) 
		{
			bool success = false;

			byte tmpByte = 0;

			// Indicates the accepted digits for parsing.
			System.Globalization.NumberStyles ns = System.Globalization.NumberStyles.None;

			try
			{
				if (string.IsNullOrEmpty(Text))
				{
					tmpByte = 0;
				    success = ValidateAndSetValue (tmpByte);
				}
				else
				{
					tmpByte = byte.Parse(Text, ns);
				    success = ValidateAndSetValue (tmpByte);
				}
			}
			catch (Exception)
			{
			}

			return success;
		}
		
		
		
		
		

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an out-of-range value instead of returning false,
		/// so success is true whenever the method returns. ParseTextAndSetValue catches the
		/// exception to get a boolean result. A new value raises ValueChanged.
		/// </summary>
		protected bool ValidateAndSetValue (byte Value) 
		{
			bool success = false;
			
			if (Value > m_Maximum)
			{
				throw new ArgumentOutOfRangeException ("Value", Value, "The assigned value is greater than the ByteBox.Maximum property value.");
			}
			
			if (Value < m_Minimum)
			{
				throw new ArgumentOutOfRangeException ("Value", Value, "The assigned value is less than the ByteBox.Minimum property value.");
			}
			
			bool changed = (m_Value != Value);
			m_Value = Value;
			success = true;
			if (changed)
			{
				OnValueChanged (new EventArgs ());
			}
			
			return success;
		}
	}

}
