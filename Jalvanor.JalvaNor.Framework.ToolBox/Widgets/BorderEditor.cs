/*
 * Provides a drop-down property editor for a BorderLines flag value. When a property grid asks for
 * an edit, EditValue fetches the Windows Forms editor service and hosts a BorderSelector that
 * starts from the current flags. It then blocks in DropDownControl until the drop-down closes and
 * returns the selector's flags. BorderSelector draws one bar per side, black when that flag is set
 * and gray otherwise. Clicking a side region flips that flag with exclusive-or.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;


namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
	public sealed class BorderEditor: UITypeEditor 
	{

		
		public BorderEditor () 
		{

			
		}

		// The override specifies that this editor is going to engage when a property
		// requests: "DropDown" editing UI.
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Stays null when there is no provider or no editor service, and then the incoming
			// value is returned unchanged.
			IWindowsFormsEditorService edsvc = null;

			if (provider != null)
				edsvc = provider.GetService(
					typeof(IWindowsFormsEditorService)) 
					as IWindowsFormsEditorService;

			if (edsvc != null) 
			{
				BorderSelector contents = new BorderSelector (edsvc, (BorderLines)value);

				// Returns only after the drop-down closes, so the Borders value read next holds
				// every toggle made while it was open.
				edsvc.DropDownControl (contents);

				value = contents.Borders;
			}

			return value;
		}

		// Again, this routine is the key to specifying a UI Style.
		//
		public override UITypeEditorEditStyle GetEditStyle (
			ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

	}


	class BorderSelector : UserControl
	{

		private System.ComponentModel.IContainer components = null;


		private Rectangle m_PaintRect;
		
		private Rectangle m_BorderSideRect;
		
		/// <summary>
		/// Working copy of the flags. Only OnClick changes it, and the editor reads it back through
		/// Borders.
		/// </summary>
		private BorderLines m_Borders;


		
		
		
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
				components.Dispose ();

			base.Dispose (disposing);
		}
	
		
		

		private void InitializeComponent ()
		{
			this.SuspendLayout ();

			this.Name = "BorderSelector";
			this.Size = new System.Drawing.Size (40, 120);
			
			this.ResumeLayout (false);
		}
	


		
		
		
		
		public BorderSelector (IWindowsFormsEditorService editor_service, BorderLines startup) 
		{
			m_Borders = startup;

			InitializeComponent ();
			
			BackColor = Color.White;
		}
		
		

		public BorderLines Borders 
		{
			get 
			{
				return m_Borders;
			}
		}
		
		

		/// <summary>
		/// Fills the rectangle between the two corner points in black when flag v is set in
		/// m_Borders, otherwise in Gainsboro. The shared m_BorderSideRect is overwritten on every
		/// call.
		/// </summary>
		private void PaintState (Graphics g, int x1, int y1, 
							int x2, int y2, BorderLines v) 
		{
			m_BorderSideRect.X = x1;
			m_BorderSideRect.Y = y1;
			m_BorderSideRect.Width = Math.Abs (x2 - x1);
			m_BorderSideRect.Height = Math.Abs (y2 - y1);

			if ((m_Borders & v) != 0)
				g.FillRectangle (Brushes.Black, m_BorderSideRect);
			else
				g.FillRectangle (Brushes.Gainsboro, m_BorderSideRect);
		}
		
		
		
		protected override void OnPaint (PaintEventArgs e) 
		{
			if (e.ClipRectangle.IsEmpty)
			{
				base.OnPaint (e);
				return;
			}
			
			Graphics g = e.Graphics;

			// Each side bar is one sixth of the control thick, whatever part of it is repainted. At
			// the 40 by 120 size, delta_x is 6 and delta_y is 20, so the left bar covers x 0 to 6
			// and y 20 to 100, and the corners stay unpainted.
			int delta_x = this.ClientRectangle.Width / 6;
			int delta_y = this.ClientRectangle.Height / 6;

			// Left side
			PaintState (g, 0, delta_y, delta_x, this.ClientRectangle.Height - delta_y, 
						BorderLines.Left);

			// Right side
			PaintState (g, this.ClientRectangle.Width - delta_x, delta_y,
						this.ClientRectangle.Width, this.ClientRectangle.Height - delta_y, 
						BorderLines.Right);

			// Top side
			PaintState (g, delta_x, 0,
						this.ClientRectangle.Width - delta_x, delta_y, 
						BorderLines.Top);

			// Bottom Side
			PaintState (g, delta_x, this.ClientRectangle.Height - delta_y, 
						this.ClientRectangle.Width - delta_x, this.ClientRectangle.Height, 
						BorderLines.Bottom);

			m_PaintRect.Width = this.ClientRectangle.Width - 2 * delta_x;
			m_PaintRect.Height = this.ClientRectangle.Height - 2 * delta_y;
			
			if (m_PaintRect.IsEmpty == false) 
			{
				m_PaintRect.X = delta_x;
				m_PaintRect.Y = delta_y;

  				g.DrawRectangle (Pens.LightSteelBlue, m_PaintRect);
			}

			base.OnPaint (e);
		}
		
		
		
		protected override void OnClick (EventArgs e) 
		{
			Point p = this.PointToClient (Control.MousePosition);
			// Hit regions are thirds of the control size, while drawing uses sixths. At 40 by 120,
			// dx is 13 and dy is 40, so a click with x at most 13 and y between 40 and 80 toggles
			// Left. Clicks in corners or the centre fall through to base.OnClick.
			int dx = this.Width / 3;
			int dy = this.Height / 3;
			
			if (p.X <= dx && p.Y > dy && p.Y < dy * 2)
				m_Borders ^= BorderLines.Left;
			else if (p.Y < dy && p.X > dx && p.X < dx * 2)
				m_Borders ^= BorderLines.Top;
			else if (p.X > dx * 2 && p.Y > dy && p.Y < dy * 2)
				m_Borders ^= BorderLines.Right;
			else if (p.Y > dy * 2 && p.X > dx && p.X < dx * 2)
				m_Borders ^= BorderLines.Bottom;
			else 
				base.OnClick (e);

			// Repaints in every case so the bar colours follow the current flags.
			this.Invalidate ();
		}
		
		
		
		protected override void OnDoubleClick (EventArgs e) 
		{
			// A quick second click arrives as a double click, and routing it to OnClick lets that
			// click toggle a side too.
			OnClick (e);
		}

	}	


}
