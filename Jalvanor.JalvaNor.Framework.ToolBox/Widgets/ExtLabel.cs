/*
 * Paints a text label control entirely by itself. OnPaintBackground fills the client area with the
 * solid back color and, in gradient mode, covers it with a cached linear gradient brush. OnPaint
 * then rotates the Graphics for the chosen text direction, draws the text with a StringFormat
 * built from TextAlign, resets the transform and draws the selected border lines. Property setters
 * only store values and call Invalidate, so all drawing happens on the next paint. The gradient
 * brush is built lazily and discarded by ClearBGBrush whenever colors, direction, drawing mode or
 * size change; the color and width setters keep the solid brushes and border pen in step.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using BGDrawingMode = Jalvanor.JalvaNor.Framework.ToolBox.Widgets.GradientPanel.BGDrawingMode;
namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    /// <summary>
    /// Label class with extended draw- and rendering functionality. Drawn text can be horizontal, vertical,
    /// or horizontal flipped with Anti-Aliasing and color gradient for background.
    /// </summary>
    public class ExtLabel : System.Windows.Forms.Control
    {
        /// <summary>
        ///  Point A of for background gradient
        /// </summary>
        private System.Drawing.Color m_GradientColor1 = System.Drawing.Color.Gainsboro;

        /// <summary>
        ///  Point B of for background gradient
        /// </summary>
        private System.Drawing.Color m_GradientColor2 = System.Drawing.Color.Black;

        /// <summary>
        /// Enum type of BGDrawingMode
        /// </summary>
        private BGDrawingMode m_BGDrawingMode = BGDrawingMode.Solid;

        /// <summary>
        /// Direction of gradient color change.
        /// </summary>
        private System.Drawing.Drawing2D.LinearGradientMode m_GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;

        /// <summary>
        /// The brush object for background drawing
        /// </summary>
        private System.Drawing.Brush m_BaseBackground;
        /// <summary>
        /// Color of border lines
        /// </summary>
        private System.Drawing.Color m_BorderColor = System.Drawing.Color.Black;

        /// <summary>
        /// Width of the drawn border lines
        /// </summary>
        private float m_BorderWidth = 1.0F;

        /// <summary>
        /// The border pen object.
        /// </summary>
        private System.Drawing.Pen m_BorderPen = new System.Drawing.Pen(System.Drawing.Color.Black,1.0F);
     
        /// <summary>
        /// The solid background brush object.
        /// </summary>
        private System.Drawing.SolidBrush m_BGBrush;

        /// <summary>
        /// The solid foreground brush object.
        /// </summary>
        private System.Drawing.SolidBrush m_FGBrush;

        /// <summary>
        /// Drawn border lines, depends on the flags in the BorderLines enumeration.
        /// </summary>
        private BorderLines m_Border;
        /// <summary>
        ///The border style for the ExtLabel control. The default for this property is BorderStyle.None. 
        /// </summary>
        private System.Windows.Forms.BorderStyle m_BorderStyle;

        /// <summary>
        /// Client area of ExtLabel control.
        /// </summary>
        private System.Drawing.RectangleF m_ClientArea;

        /// <summary>
        /// Pen offset for border drawing.
        /// </summary>
        private float m_Offset;

        /// <summary>
        /// Left border X coordinate.
        /// </summary>
        private float m_XPos1;

        /// <summary>
        /// Right border X coordinate.
        /// </summary>
        private float m_XPos2;

        /// <summary>
        /// Top border Y coordinate.
        /// </summary>
        private float m_YPos1;

        /// <summary>
        /// Bottom border Y coordinate.
        /// </summary>
        private float m_YPos2;

        /// <summary>
        /// Text rectangle 
        /// </summary>
        private System.Drawing.RectangleF m_TextRect;
        
        /// <summary>
        /// The graphics rendering mode.
        /// </summary>
        private System.Drawing.Text.TextRenderingHint m_RenderMode;

        /// <summary>
        /// Text draw mode, horizontal, vertical or horizontal flipped.
        /// </summary>
        private TextDrawingMode m_DrawMode = TextDrawingMode.Horizontal;

        /// <summary>
        ///   Align of drawn text.
        /// </summary>
        private System.Drawing.ContentAlignment m_TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        /// <summary>
        /// Used for text alignment.
        /// </summary>
        private System.Drawing.StringFormat m_TextFormat = new System.Drawing.StringFormat();

        /// <summary>
        /// The container object.
        /// </summary>
        private System.ComponentModel.Container m_components = new System.ComponentModel.Container();

        /// <summary>
        /// The text to be shown in the control.
        /// </summary>
        private string m_labelText = string.Empty;

        /// <summary>
        /// Constructor. Initial values will become set.
        /// </summary>
        public ExtLabel()
        {
            //
            // creator of brush objects
            // 
            this.m_BGBrush = new System.Drawing.SolidBrush(this.BackColor);
            // Both solid brushes are created once here. The BackColor and ForeColor overrides and
            // OnBackColorChanged / OnForeColorChanged, which also follow colors taken from the
            // parent, afterwards change their Color in place, so painting picks up new colors
            // without new brushes being made.
            this.m_FGBrush = new System.Drawing.SolidBrush(this.ForeColor);
            // The text format follows the default alignment from the start.
            this.TextAlign = this.m_TextAlign;
        }
        /// <summary>
        /// Gets or sets the background drawing mode.
        /// </summary>
        [Localizable(true), DefaultValue(BGDrawingMode.Solid),
        Description("Gets or sets the background drawing mode.")]
        public BGDrawingMode BackgroundDrawingMode
        {
            get { return this.m_BGDrawingMode ; }
            set
            {
                // A mode change drops any cached gradient brush, so OnPaintBackground builds a
                // fresh one on its next run if the new mode is LinearGradient. In Solid mode the
                // gradient brush simply stays null.
                this.m_BGDrawingMode = value;
                // m_Background can be the brush for solid and gradient backgrounds
                this.ClearBGBrush(); 
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Drawing.Color"/> that represents the background color of the control. The default is the value of the <see cref="P:System.Windows.Forms.Control.DefaultBackColor"/> property.
        /// </returns>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="$AppDir$"/>
        /// 	<IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Data.SqlClient.SqlClientPermission, System.Data, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Security.Permissions.RegistryPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="HKEY_LOCAL_MACHINE"/>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode"/>
        /// </PermissionSet>
        public override Color BackColor
        {
            // Reading returns the base value. The override exists so that the setter can keep
            // m_BGBrush in step with the color.
            get { return base.BackColor; }
            set
            {
                // OnPaintBackground fills with m_BGBrush and never reads BackColor, so the brush
                // must follow every change. The base setter then raises BackColorChanged and the
                // repaint.
                this.m_BGBrush.Color = value;
                base.BackColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <returns>The foreground <see cref="T:System.Drawing.Color"/> of the control. The default is the <see cref="P:System.Windows.Forms.Control.DefaultForeColor"/> property value.</returns>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="$AppDir$"/>
        /// 	<IPermission class="System.Diagnostics.PerformanceCounterPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Diagnostics.EventLogPermission, System, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Data.SqlClient.SqlClientPermission, System.Data, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/>
        /// 	<IPermission class="System.Security.Permissions.RegistryPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="HKEY_LOCAL_MACHINE"/>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode"/>
        /// </PermissionSet>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                // OnPaint draws the text with m_FGBrush, not with ForeColor, so the brush color is
                // updated before the base value is stored.
                this.m_FGBrush.Color = value;
                base.ForeColor = value;
            }
        }
        /// <summary>
        /// Gets or sets the start color of the controls background gradient.
        /// </summary>
        [Localizable(true), DefaultValue(typeof(System.Drawing.Color),"Gainsboro"),
        Description("Gets or sets the start color of the controls background gradient.")]
        public System.Drawing.Color GradientColor1
        {
            // GradientColor1 is the start color of the LinearGradientBrush, placed at the start of
            // the direction chosen by LinGradientMode.
            get { return m_GradientColor1 ; }
            set
            {
                this.m_GradientColor1 = value;
                // The gradient brush fixes both colors when it is created, so it is disposed here
                // and rebuilt on the next background paint. Without this the old colors would stay
                // visible.
                this.ClearBGBrush() ;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the end color of the controls background gradient.
        /// </summary>
        [Localizable(true), DefaultValue(typeof(System.Drawing.Color),"Black"),
        Description("Gets or sets the end color of the controls background gradient.")]
        public System.Drawing.Color GradientColor2
        {
            get { return this.m_GradientColor2 ; }
            set
            {
                // Same as GradientColor1: the end color is fixed into the cached brush, so the
                // brush is discarded before the repaint.
                this.m_GradientColor2 = value;
                this.ClearBGBrush() ;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the background drawing mode.
        /// </summary>
        [Localizable(true), DefaultValue(BGDrawingMode.Solid),
        Description("Gets or sets the background drawing mode.")]
        public System.Drawing.Drawing2D.LinearGradientMode LinGradientMode
        {
            get { return this.m_GradientMode ; }
            set
            {
                // The direction is also fixed at brush creation. For ForwardDiagonal,
                // GradientColor1 sits at the upper-left corner of the client rectangle and
                // GradientColor2 at the lower-right.
                this.m_GradientMode = value;
                // m_Background can be the brush for solid and gradient backgrounds
                this.ClearBGBrush() ;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the border style for the controls border.
        /// </summary>
        [Category("Border"), 
        DefaultValue(typeof(System.Windows.Forms.BorderStyle),"None"),
        Description("Gets or sets the border style of the ExtLabel control.")]
        public virtual System.Windows.Forms.BorderStyle BorderStyle
        {
            get { return this.m_BorderStyle; }
            set
            {
                // Equal values return without a repaint. OnPaint only compares the style against
                // None: any other value lets the lines chosen in Border be drawn, and FixedSingle
                // and Fixed3D give the same result.
                if (value.Equals(this.m_BorderStyle))
                    return ;
                this.m_BorderStyle = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the drawn higher borders by its lines.
        /// </summary>
        [Category("Border"), 
        DefaultValue(typeof(BorderLines),"None"),
        Description("Specifies the drawn ExtLabel control border lines.")]
        public BorderLines Border
        {
            get { return m_Border; }
            set
            {
                // Border is a flag set. _PaintBorders tests Left, Right, Top and Bottom one by
                // one, and nothing is drawn while BorderStyle is None, whatever flags are set.
                this.m_Border = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the controls border color.
        /// </summary>
        [Category("Border"), 
        DefaultValue(typeof(System.Drawing.Color),"Black"),
        Description("Gets or sets the labels border color.")]
        public System.Drawing.Color BorderColor
        {
            get { return this.m_BorderColor; }
            set
            {
                // Equal colors return early, so no new pen is made and no repaint is queued.
                if (value.Equals(this.m_BorderColor))
                    return ;
                this.m_BorderColor = value;
                // The new pen is built from the stored color and the stored width together, so it
                // always matches the current pair of border settings.
                this.m_BorderPen.Dispose();
                this.m_BorderPen = new System.Drawing.Pen(this.m_BorderColor, this.m_BorderWidth);
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the controls border width.
        /// </summary>
        [Category("Border"), 
        DefaultValue(1.0F),
        Description("Gets or sets the labels border width.")]
        public float BorderWidth
        {
            get { return this.m_BorderWidth; }
            set
            {
                if (value.Equals(this.m_BorderWidth))
                    return ;
                this.m_BorderWidth = value;
                // The width also sets the half-width offset that _PaintBorders uses to pull the
                // right and bottom lines inwards. Changing it therefore moves those lines as well
                // as thickening them.
                this.m_BorderPen.Dispose();
                this.m_BorderPen = new System.Drawing.Pen(this.m_BorderColor, this.m_BorderWidth);
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the graphics rendering mode.
        /// </summary>
        [Category("Properties"), 
        Description("Gets or sets the graphics rendering mode.")]
        public System.Drawing.Text.TextRenderingHint RenderingMode
        {
            get { return this.m_RenderMode; }
            set
            {
                // OnPaint applies this to Graphics.TextRenderingHint on every paint. Until it is
                // set, the field holds the enum's zero value, SystemDefault.
                this.m_RenderMode = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the controls text to be displayed.
        /// </summary>
        [Category("ExtLabel"),
        Description("The text to be displayed in the control."), Bindable(true),
		         EditorBrowsable(EditorBrowsableState.Always),
                          Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return this.m_labelText; }
            set
            {
                // The text is kept only in m_labelText and the base setter is not called. OnPaint
                // draws this field, so assigning Text here does not go through Control.Text.
                this.m_labelText = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the drawingformat of text. Horizontal or vertical drawing, and additionally
        /// horizontal flipped for special inverted display of headrules in doser mode.
        /// </summary>
        [Category("Properties"), 
        Description("Gets or sets the way, the text becomes drawn.")]
        public TextDrawingMode TextDrawMode
        {
            get { return this.m_DrawMode; }
            set
            {
                // Only stored here. OnPaint reads it to choose the translation, the rotation and
                // whether the text rectangle has width and height swapped.
                m_DrawMode = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        [Category("Properties"), 
        Description("Gets or sets the text alignment.")]
        public System.Drawing.ContentAlignment TextAlign
        {
            get { return this.m_TextAlign; }
            set
            {
                this.m_TextAlign = value;
                // Maps the nine ContentAlignment values onto the two StringFormat axes.
                // LineAlignment is the vertical position and Alignment the horizontal one, with
                // Near meaning top or left, Center the middle and Far bottom or right; for example
                // BottomRight gives Far and Far. In the rotated modes both axes turn with the
                // text, so Near stays the start of the line in the text's own direction.
                switch (value)
                {
                    case ContentAlignment.BottomCenter:
                        this.m_TextFormat.LineAlignment = StringAlignment.Far;
                        this.m_TextFormat.Alignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.BottomLeft:
                        this.m_TextFormat.LineAlignment = StringAlignment.Far;
                        this.m_TextFormat.Alignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.BottomRight:
                        this.m_TextFormat.LineAlignment = StringAlignment.Far;
                        this.m_TextFormat.Alignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.MiddleCenter:
                        this.m_TextFormat.LineAlignment = StringAlignment.Center;
                        this.m_TextFormat.Alignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.MiddleLeft:
                        this.m_TextFormat.LineAlignment = StringAlignment.Center;
                        this.m_TextFormat.Alignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.MiddleRight:
                        this.m_TextFormat.LineAlignment = StringAlignment.Center;
                        this.m_TextFormat.Alignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.TopCenter:
                        this.m_TextFormat.LineAlignment = StringAlignment.Near;
                        this.m_TextFormat.Alignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.TopLeft:
                        this.m_TextFormat.LineAlignment = StringAlignment.Near;
                        this.m_TextFormat.Alignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.TopRight:
                        this.m_TextFormat.LineAlignment = StringAlignment.Near;
                        this.m_TextFormat.Alignment = StringAlignment.Far;
                        break;

                }

                // Values outside the nine named alignments are still stored but leave the format
                // as it was before the repaint.
                this.Invalidate();
            }
        }
        

        /// <summary>
        /// Disposes and forgets the cached gradient brush, which releases the GDI+ object and makes
        /// OnPaintBackground recreate it from the current colors, direction and size. With no
        /// cached brush it does nothing, so every setter can call it without checking first.
        /// </summary>
        private void ClearBGBrush()
        {
            if (this.m_BaseBackground != null)
            {
                this.m_BaseBackground.Dispose();
                this.m_BaseBackground = null;
            }
        }

        // INHERITED VOID METHODS

        /// <summary>
        /// Inhertited void: Keeps the background brush in step with BackColor, also when it comes from the parent.
        /// </summary>
        /// <param name="e">Event object.</param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            this.m_BGBrush.Color = this.BackColor;
            base.OnBackColorChanged(e);
        }
        /// <summary>
        /// Inhertited void: Keeps the text brush in step with ForeColor, also when it comes from the parent.
        /// </summary>
        /// <param name="e">Event object.</param>
        protected override void OnForeColorChanged(EventArgs e)
        {
            this.m_FGBrush.Color = this.ForeColor;
            base.OnForeColorChanged(e);
        }
        /// <summary>
        /// Inhertited void: Releases the brushes, the pen and the text format.
        /// </summary>
        /// <param name="disposing">True when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearBGBrush();
                this.m_BGBrush.Dispose();
                this.m_FGBrush.Dispose();
                this.m_BorderPen.Dispose();
                this.m_TextFormat.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inhertited void: Clears background brush and forces redraw.
        /// </summary>
        /// <param name="e">Event object.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // call event made by inherited parent
            base.OnSizeChanged(e);
            // clear background brush
            this.ClearBGBrush();
            // forces redaw of control
            this.Invalidate();
        }
        /// <summary>
        /// Inhertited void: Only draws the controls background.
        /// </summary>
        /// <param name="e">PaintEventArgs object.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // if control has invalid borders
            if(ClientRectangle.IsEmpty)
            {
                // A zero-width or zero-height control gets no background, which also keeps a
                // LinearGradientBrush from being built on an empty rectangle, since GDI+ rejects
                // that. Otherwise the solid color is painted first and the gradient over it, so
                // partly transparent gradient colors blend with BackColor.
                return ;
            }

            // have graphics paint a background rectangle filled with solid backgroundcolor
            e.Graphics.FillRectangle(m_BGBrush, this.ClientRectangle);
            // check for the background drawing mode
            if(this.m_BGDrawingMode == BGDrawingMode.LinearGradient)
            {
                // if no brush object for gradient background brush exists.
                if(this.m_BaseBackground==null)
                {
                    // create linear gradient brush for background
                    this.m_BaseBackground = new LinearGradientBrush(this.ClientRectangle,
                        this.m_GradientColor1, this.m_GradientColor2, this.m_GradientMode);
                }
                // have graphics paint back a rectangle filled with linear backgroundcolor
                e.Graphics.FillRectangle(this.m_BaseBackground, this.ClientRectangle);
            }
        }
        /// <summary>
        /// Inhertited void: Draws border lines depending on BorderLines enumeration flags.
        /// </summary>
        /// <param name="g">Graphics object.</param>
        /// <param name="ClientRect">Current client rectangle.</param>
        private void _PaintBorders(Graphics g, Rectangle ClientRect)
        {
            // if rectangle is empty, leave method
            if (ClientRect.IsEmpty)
            {
                // With nothing to draw on, the method leaves. Otherwise, for BorderWidth 2 on a
                // 100 x 30 client area the offset is 1. The left and top lines are centred on X =
                // 0 and Y = 0, so half their width falls outside the client area. The right line
                // is centred on X = 99, covering 98 to 100, and the bottom line on Y = 29,
                // covering 28 to 30.
                return;
            }
            // Sets the private SizeF object. Why? It runs faster then making the convertion
            // all the time by casting the rectangle.
            this.m_ClientArea = ClientRect;
            // since the pen is allways completly drawn to middle of the pen width.
            // offset is half the border width
            this.m_Offset=this.m_BorderWidth/2;
            // sets the x coordinate of left border line
            this.m_XPos1=this.m_ClientArea.X ;
            // sets the x coordinate of right border line
            this.m_XPos2=this.m_ClientArea.Right - this.m_Offset ;
            // sets the y coordinate of top border line
            this.m_YPos1=this.m_ClientArea.Y;
            // sets the y coordinate of bottom border line
            this.m_YPos2=this.m_ClientArea.Bottom - this.m_Offset ;

            // filters left border border flag
            if((this.m_Border & BorderLines.Left) > 0)
            {
                // draws left border line
                g.DrawLine(this.m_BorderPen,m_XPos1, m_ClientArea.Y, m_XPos1, m_ClientArea.Bottom);
            }
            // filters right border border flag
            if((this.m_Border & BorderLines.Right) > 0)
            {
                // draws right border line
                g.DrawLine(this.m_BorderPen,m_XPos2, m_ClientArea.Y, m_XPos2, m_ClientArea.Bottom);
            }
            // filters top border border flag
            if((this.m_Border & BorderLines.Top) > 0)
            {
                // draws top border line
                g.DrawLine(this.m_BorderPen,m_ClientArea.X, m_YPos1, m_ClientArea.Right, m_YPos1);
            }
            // filters bottom border border flag
            if((this.m_Border & BorderLines.Bottom) > 0)
            {
                // draws bottom border line
                g.DrawLine(this.m_BorderPen,m_ClientArea.X, m_YPos2, m_ClientArea.Right, m_YPos2);
            }
        }
        /// <summary>
        /// Inhertited void: Paint ExtLabel control.
        /// </summary>
        /// <param name="e">PaintEventArgs object.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // A zero-size control skips the transforms and the text but still calls the base, so
            // Paint handlers run.
            if(ClientRectangle.IsEmpty)
            {
                //call event made by inherited parent
                base.OnPaint(e);
                return ;
            }
            // sets the default smoothing mode for the graphics
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality ;
            // sets the rendering mode for the text rendering
            e.Graphics.TextRenderingHint = this.m_RenderMode ;
            // sets text rectangle, initialized by controls client rectangle
            this.m_TextRect = this.ClientRectangle;
            // sets the width of the control
            float width = this.ClientRectangle.Width;
            // sets the height of the control
            float height = this.ClientRectangle.Height;
            // filters the text drawing mode
            switch(this.m_DrawMode)
            {
                // Translating by (width, height) and rotating 180 degrees maps a point (x, y) to
                // (width - x, height - y). The text is drawn upside down in the unchanged client
                // rectangle, so TopLeft alignment shows at the bottom-right corner.
                case TextDrawingMode.HorizontalFlipped:
                    // translates the graphics x and y axis by the controls size values
                    e.Graphics.TranslateTransform(width,height);
                    // rotates the x coordinate axis by 180 degress clockwise to the controls positive y axis
                    e.Graphics.RotateTransform(180);
                    // since rotation is already set, that's it for this case
                    break;
                // Translating by (width, 0) and rotating 90 degrees maps (x, y) to (width - y, x),
                // so the text runs top to bottom with its top toward the right edge. Width and
                // height swap for the text rectangle: a 30 x 100 control gives a 100 x 30
                // rectangle at the origin, which after the transform covers exactly the client
                // area.
                case TextDrawingMode.Vertical:
                    // translates the graphics x axis by the controls width
                    e.Graphics.TranslateTransform(width,0);
                    // rotates the x coordinate axis by 90 degress clockwise to the controls positive y axis
                    e.Graphics.RotateTransform(90);
                    // Sets text rectangle size and position manually since rotation is set
                    // sets the X position of the text rectangle to the controls origination
                    this.m_TextRect.X = 0;
                    // sets the Y position of the text rectangle to the controls origination
                    this.m_TextRect.Y = 0;
                    // sets the width of the text rectangle to the swapped controls height value
                    this.m_TextRect.Width = this.ClientRectangle.Height;
                    // sets the height of the text rectangle to the swapped controls width value
                    this.m_TextRect.Height = this.ClientRectangle.Width;
                    // since rotation and text rectangle size has changed, that's it for this case
                    break;
                // Translating by (0, height) and rotating 270 degrees maps (x, y) to (y, height -
                // x), so the text reads bottom to top with its top toward the left edge. The same
                // swapped 100 x 30 rectangle for a 30 x 100 control again covers the client area.
                case TextDrawingMode.VerticalFlipped:
                    // translates the graphics y axis by the controls height
                    e.Graphics.TranslateTransform(0,height);
                    // rotates the x coordinate axis by 270 degrees clockwise to the controls positive y axis
                    e.Graphics.RotateTransform(270);
                    // Sets text rectangle size and position manually since rotation is set
                    // sets the X position of the text rectangle to the controls origination
                    this.m_TextRect.X = 0;
                    // sets the Y position of the text rectangle to the controls origination
                    this.m_TextRect.Y = 0;
                    // sets the width of the text rectangle to the swapped controls height value
                    this.m_TextRect.Width = this.ClientRectangle.Height;
                    // sets the height of the text rectangle to the swapped controls width value
                    this.m_TextRect.Height = this.ClientRectangle.Width;
                    // since rotation and text rectangle size has changed, that's it for this case
                    break;
                // Horizontal keeps the client rectangle set above, and a value with no case also
                // draws untransformed. After the text, the transform is reset so the border lines
                // are drawn in plain client coordinates.
                case TextDrawingMode.Horizontal:
                    // default mode / untransformed graphics, nothing to do
                    break;
            }
            // have graphics draw the text centered
            e.Graphics.DrawString(this.m_labelText, this.Font, this.m_FGBrush, this.m_TextRect, this.m_TextFormat);
            // reset graphics rotation and translation
            e.Graphics.ResetTransform();
            // filters leftover border setting
            if(this.m_BorderStyle != BorderStyle.None)
            {
                // draw optional borders
                this._PaintBorders(e.Graphics, this.ClientRectangle);
            }
            // call event made by inherited parent
            base.OnPaint(e);
        }
    } 
}
