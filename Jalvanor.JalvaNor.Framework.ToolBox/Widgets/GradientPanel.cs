/*
 * Paints a panel background either as a plain fill or as a linear gradient between two colours.
 * OnPaintBackground first fills the client area with the solid brush. In gradient mode it then
 * covers the display rectangle with a cached LinearGradientBrush. That brush is built for one
 * rectangle, so any change of mode, direction, colours, size or scroll position disposes it
 * through ClearBGBrush and invalidates, and the next paint builds a new one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;




namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
	public class GradientPanel : Panel
	{
		

		public enum BGDrawingMode
		{
			Solid = 1,
			LinearGradient = 2
		}
	
	
	
		/// <summary>
		/// Cached gradient brush. It is null until the first gradient paint and again after every
		/// ClearBGBrush.
		/// </summary>
		private System.Drawing.Brush m_BaseBackground;
	
		/// <summary>
		/// The BackColor setter and OnBackColorChanged, which also follows a back colour taken from
		/// the parent, keep this brush in step with BackColor by recolouring it rather than
		/// rebuilding it.
		/// </summary>
		private SolidBrush m_BGBrush;
		
		
		
		
		
		
		private BGDrawingMode m_BGDrawingMode = BGDrawingMode.Solid;
	



		
		
		LinearGradientMode m_GradientMode = LinearGradientMode.ForwardDiagonal;

		

		
		
		Color m_GradientColor1 = Color.Gainsboro;
				
		Color m_GradientColor2 = Color.Black;
		
		

		
		
		
		
		public GradientPanel () 
		{
			m_BGBrush = new SolidBrush (BackColor);
		}
	
		
		
		[Localizable (true)]
		[DefaultValue (BGDrawingMode.Solid)]
		public BGDrawingMode BackgroundDrawingMode 
		{
			get 
			{
				return m_BGDrawingMode;
			}
			
			set 
			{
				m_BGDrawingMode = value;
				ClearBGBrush ();
				Invalidate ();
			}
		}

		
		public LinearGradientMode GradientMode 
		{
			get 
			{
				return m_GradientMode;
			}
			
			set 
			{
				m_GradientMode = value;
				ClearBGBrush ();
				Invalidate ();
			}
		}
		
		

		public override Color BackColor 
		{
			get 
			{
				return base.BackColor;
			}
			
			set 
			{
				m_BGBrush.Color = value; 
				base.BackColor = value;
			}
		}

		

		
		[Localizable (true)]
		[DefaultValue (typeof (Color),"Gainsboro")]
		public Color GradientColor1 
		{
			get 
			{
				return m_GradientColor1;
			}
			
			set 
			{
				m_GradientColor1 = value;
				ClearBGBrush ();
				Invalidate ();
			}
		}
		
		
		
		[Localizable (true)]
		[DefaultValue (typeof (Color),"Black")]
		public Color GradientColor2 
		{
			get 
			{
				return m_GradientColor2;
			}
			
			set 
			{
				m_GradientColor2 = value;
				ClearBGBrush ();
				Invalidate ();
			}
		}

		
		
		
		
		
		/// <summary>
		/// Disposing and nulling the cache is enough here, because OnPaintBackground rebuilds the
		/// brush on its next gradient paint.
		/// </summary>
		private void ClearBGBrush () 
		{
			if (m_BaseBackground != null) {
				m_BaseBackground.Dispose ();
				m_BaseBackground = null;
			}
		}
		
		
		protected override void OnBackColorChanged (System.EventArgs e) 
		{
			m_BGBrush.Color = BackColor;
			base.OnBackColorChanged (e);
		}
		
		
		protected override void Dispose (bool disposing) 
		{
			if (disposing)
			{
				ClearBGBrush ();
				m_BGBrush.Dispose ();
			}
			base.Dispose (disposing);
		}
		
		
		protected override void OnSizeChanged (System.EventArgs e) 
		{
			base.OnSizeChanged (e);
			ClearBGBrush ();
			Invalidate ();
		}
		
		

		/// <summary>
		/// The display rectangle moves with the scroll position, so a brush built for the old
		/// position would no longer line up.
		/// </summary>
		protected override void OnScroll (System.Windows.Forms.ScrollEventArgs se) 
		{
			base.OnScroll (se);
			ClearBGBrush ();
			Invalidate ();
		}
		
		

		protected override void OnPaintBackground (PaintEventArgs e) 
		{
			if (!ClientRectangle.IsEmpty) 
			{
				// The solid fill runs in both modes, so in gradient mode any part of the client
				// area outside the display rectangle keeps the back colour.
				e.Graphics.FillRectangle (m_BGBrush, ClientRectangle);
			}

			if (m_BGDrawingMode == BGDrawingMode.LinearGradient) 
			{
				if (!DisplayRectangle.IsEmpty) 
				{
					if (m_BaseBackground == null) 
					{
						m_BaseBackground = new LinearGradientBrush (DisplayRectangle, m_GradientColor1, m_GradientColor2, m_GradientMode);
					}

					e.Graphics.FillRectangle (m_BaseBackground, DisplayRectangle);
				}
			}
		}
		
		
		protected override void OnPaint (PaintEventArgs e) 
		{
			base.OnPaint (e);

		}
	
	}

}
