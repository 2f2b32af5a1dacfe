namespace Jalvanor.JalvaNor.Framework.Maps
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DataTypes;

    /// <summary>
    /// Every property and command goes through one drawer field; a new drawer is installed only
    /// through SetMapDrawer, which also moves the event subscriptions over to it.
    /// </summary>
    public class MapViewerControl : Control, IMapViewerControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Current drawer; every forwarding member reads this field, and its three event
        /// subscriptions must move with it whenever it is replaced.
        /// </summary>
        private IMapDrawerBase m_MapDrawer;
        /// <summary>
        /// Kept here as well as on the drawer so that SetMapDrawer can hand the same tile manager
        /// to a newly installed drawer.
        /// </summary>
        private MapTileManagerBase m_MapTileManager;
        /// <summary>
        /// Cursor wanted for the current mouse function; it is saved while the drawer is busy and
        /// put back when the drawer reports it is idle.
        /// </summary>
        private Cursor m_MouseCursor = Cursors.Default;

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Re-raised with the drawer's own arguments after the cursor has been switched.
        /// </summary>
        public event BusyChangedEventHandler OnBusyChanged;
        #endregion

        #region Members
        /// <summary>
        /// Written by the busy handler and read by the MouseCursor setter; volatile so every thread
        /// reads the latest value rather than a cached one.
        /// </summary>
        private volatile bool m_IsBusy;

        /// <summary>
        /// Starts as pan, but the cursor is only changed when MouseFunction is assigned, so the
        /// hand cursor does not appear until then.
        /// </summary>
        private eMouseFunctions m_CurrentMouseFunction = eMouseFunctions.pan;

        private bool m_bCrosshairsVisible = true;
        private Pen m_CrosshairsPen = new Pen(Color.Orange, 1f);

        /// <summary>
        /// All three flags start off, so wheel zoom, pan clicks and select clicks are ignored until
        /// the host turns them on.
        /// </summary>
        private bool m_MouseZoomEnabled = false;
        private bool m_MousePanningEnabled = false;
        private bool m_MouseSelectionEnabled = false;

        private SolidBrush m_ScaleBrush = new SolidBrush(Color.Black);
        private SolidBrush m_ScaleBackBrush = new SolidBrush(Color.FromArgb(20, 0, 0, 0));
        private Pen m_ScalePen = new Pen(Color.Black);
        private StringFormat m_ScaleFormat = new StringFormat();
        /// <summary>
        /// Recomputed on every paint by DrawScale; its width and height are changed while drawing,
        /// so they are reset at the start of each call.
        /// </summary>
        private Rectangle m_ScaleRect;

        private int m_ScaleMaxWidth = 150;
        private int m_ScaleHeight = 25;

        private String m_DefaultCopyrightText = String.Empty;
        private SolidBrush m_CopyrightBrush = new SolidBrush(Color.Black);
        private SolidBrush m_CopyrightBackBrush = new SolidBrush(Color.FromArgb(30, 0, 0, 0));
        private StringFormat m_CopyrightFormat = new StringFormat();
        private Rectangle m_CopyrightRect;
        private int m_CopyrightHeight = 30;

        /// <summary>
        /// Off-screen bitmap the whole frame is composed in before it is copied to the screen in
        /// one call.
        /// </summary>
        private Bitmap m_FGBuffer;
        #endregion

        public MapViewerControl()
        {
            this.m_ScaleFormat.LineAlignment = StringAlignment.Center;
            this.m_ScaleFormat.Alignment = StringAlignment.Center;

            this.m_CopyrightFormat.LineAlignment = StringAlignment.Center;
            this.m_CopyrightFormat.Alignment = StringAlignment.Far;

            this.m_MapDrawer = new MapDrawerSlippy();
            this.m_MapDrawer.PropertyChanged += this.m_MapDrawer_PropertyChanged;
            this.m_MapDrawer.OnRedraw += this.m_MapDrawer_OnRedraw;
            this.m_MapDrawer.OnBusyChanged += this.m_MapDrawer_OnBusyChanged;
        }

        #region Properties
        public bool IsBusy
        {
            get
            {
                return this.m_IsBusy;
            }
        }

        public bool CrosshairsVisible
        {
            get
            {
                return this.m_bCrosshairsVisible;
            }

            set
            {
                // Repaints only when the value actually changes.
                if (this.m_bCrosshairsVisible != value)
                {
                    this.m_bCrosshairsVisible = value;
                    this.Invalidate();
                }
            }
        }


        public bool GridVisible
        {
            get
            {
                return this.m_MapDrawer.GridVisible;
            }

            set
            {
                // Setters that need the drawer return silently when there is none, so a value set
                // before a drawer exists is lost rather than stored.
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.GridVisible = value;
                this.Invalidate();
            }
        }

        public bool SelectionVisible
        {
            get
            {
                return this.m_MapDrawer.SelectionVisible;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.SelectionVisible = value;
                this.Invalidate();
            }
        }

        public bool MouseZoomEnabled
        {
            get
            {
                return this.m_MouseZoomEnabled;
            }

            set
            {
                this.m_MouseZoomEnabled = value;
            }
        }

        public bool MousePanningEnabled
        {
            get
            {
                return this.m_MousePanningEnabled;
            }

            set
            {
                this.m_MousePanningEnabled = value;
            }
        }

        public bool MouseSelectionEnabled
        {
            get
            {
                return this.m_MouseSelectionEnabled;
            }

            set
            {
                this.m_MouseSelectionEnabled = value;
            }
        }

        /// <summary>
        /// While the drawer is busy the wait cursor stays on screen; a new cursor is only recorded
        /// here and is applied by the busy handler once the work ends.
        /// </summary>
        private Cursor MouseCursor
        {
            get
            {
                return this.m_MouseCursor;
            }

            set
            {
                this.m_MouseCursor = value;
                if (!this.m_IsBusy)
                {
                    this.Cursor = value;
                }
            }
        }

        public eMouseFunctions MouseFunction
        {
            get
            {
                return this.m_CurrentMouseFunction;
            }

            set
            {
                this.m_CurrentMouseFunction = value;

                // Any value other than these three leaves the cursor as it was.
                switch (value)
                {
                    case eMouseFunctions.none:
                        this.MouseCursor = Cursors.Default;
                        break;
                    case eMouseFunctions.pan:
                        this.MouseCursor = Cursors.Hand;
                        break;
                    case eMouseFunctions.select:
                        this.MouseCursor = Cursors.Cross;
                        break;
                }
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
                // The base color is stored even without a drawer, but the drawer only receives it
                // when one exists.
                base.BackColor = value;
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.BackColor = value;
                this.Invalidate();
            }
        }

        public Color CrosshairsColor
        {
            get
            {
                return this.m_CrosshairsPen.Color;
            }

            set
            {
                // Changes the existing pen in place, so no new pen has to be created or disposed.
                this.m_CrosshairsPen.Color = value;
                this.Invalidate();
            }
        }

        public Color SelectionColor
        {
            get
            {
                return this.m_MapDrawer.SelectionColor;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.SelectionColor = value;
                this.Invalidate();
            }
        }

        public Color PreSelectionColor
        {
            get
            {
                return this.m_MapDrawer.PreSelectionColor;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.PreSelectionColor = value;
                this.Invalidate();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(true)]
        public RectD BoundingBox
        {
            get
            {
                return this.m_MapDrawer.BoundingBox;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                // Equal values are ignored, so assigning the current box raises no
                // PropertyChanged.
                if (!this.m_MapDrawer.BoundingBox.Equals(value))
                {
                    this.m_MapDrawer.BoundingBox = value;
                    this.OnPropertyChanged("BoundingBox");
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(true)]
        public PointD CenterCoordinate
        {
            get
            {
                return this.m_MapDrawer.CenterCoordinate;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                if (!this.m_MapDrawer.CenterCoordinate.Equals(value))
                {
                    this.m_MapDrawer.CenterCoordinate = value;
                    this.OnPropertyChanged("CenterCoordinate");
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(true)]
        public RectD Selection
        {
            get
            {
                return this.m_MapDrawer.Selection;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                // This setter raises no notification itself; listeners only hear of the change if
                // the drawer raises PropertyChanged, which m_MapDrawer_PropertyChanged forwards.
                if (!this.m_MapDrawer.Selection.Equals(value))
                {
                    this.m_MapDrawer.Selection = value;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ZoomValue
        {
            get
            {
                return this.m_MapDrawer.ZoomValue;
            }

            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                // Compared against the drawer's current zoom; only a different value reaches the
                // drawer, triggers a repaint and raises ZoomValue.
                if (!this.ZoomValue.Equals(value))
                {
                    this.m_MapDrawer.ZoomValue = value;
                    this.Invalidate();
                    this.OnPropertyChanged("ZoomValue");
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MinZoomValue
        {
            get
            {
                return this.m_MapDrawer.MinZoomValue;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MaxZoomValue
        {
            get
            {
                return this.m_MapDrawer.MaxZoomValue;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MetersPerXPixel
        {
            // Read by DrawScale on every paint to size the scale bar.
            get
            {
                return this.m_MapDrawer.MetersPerXPixel;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double MetersPerYPixel
        {
            get
            {
                return this.m_MapDrawer.MetersPerYPixel;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MapTileManagerBase MapTileManager
        {
            get
            {
                return this.m_MapTileManager;
            }
            set
            {
                // Stored first so it is kept even when no drawer exists; the null check only
                // guards the forwarding.
                this.m_MapTileManager = value;
                if (this.m_MapDrawer != null)
                {
                    this.m_MapDrawer.MapTileManager = value;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String CopyrightInformation
        {
            get
            {
                // Read on every paint by DrawCopyright; line breaks are removed there before
                // drawing.
                return this.m_MapDrawer.CopyrightInformation;
            }
        }

        [Bindable(true)]
        public String DefaultCopyrightText
        {
            get
            {
                return this.m_DefaultCopyrightText;
            }

            set
            {
                // Plain field; the setter does not invalidate, so a change shows at the next
                // repaint.
                this.m_DefaultCopyrightText = value;
            }
        }

        #endregion
        #region TranslatableStrings
        /// <summary>
        /// Title der MessageBox "Selektionswerte werden verändert"
        /// </summary>
        public string MsgSelectionChangingTitle
        {
            // Write-only text passed straight to the drawer, which owns any message box using it.
            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.MsgSelectionChangingTitle = value;
            }
        }

        /// <summary>
        /// Meldungstext: "Selektionswerte werden verändert"
        /// </summary>
        public string MsgSelectionChanging
        {
            set
            {
                if (!this.IsReady())
                {
                    return;
                }

                this.m_MapDrawer.MsgSelectionChanging = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Pairs with ResumeDrawerUpdate; what suspension holds back is decided by the drawer.
        /// </summary>
        public void SuspendDrawerUpdate()
        {
            if (!this.IsReady())
            {
                return;
            }

            this.m_MapDrawer.SuspendUpdate();
        }

        /// <summary>
        /// Update is passed unchanged to the drawer's ResumeUpdate.
        /// </summary>
        public void ResumeDrawerUpdate(bool Update)
        {
            if (!this.IsReady())
            {
                return;
            }

            this.m_MapDrawer.ResumeUpdate(Update);
        }

        /// <summary>
        /// Replaces the drawer and returns true on success, or false if any step throws.
        /// </summary>
        public bool SetMapDrawer(IMapDrawerBase MapDrawer, bool CopyParameters)
        {
            Boolean result = false;
            try
            {
                // The new drawer gets the tile manager and current size before it becomes current,
                // so it is set up for this control when first used.
                MapDrawer.MapTileManager = this.m_MapTileManager;
                MapDrawer.OnSizeChanged(this.Size);
                // With CopyParameters, view and selection settings of the old drawer are copied
                // across, with the zoom value assigned last.
                if (this.m_MapDrawer != null & CopyParameters)
                {
                    MapDrawer.BackColor = this.m_MapDrawer.BackColor;
                    MapDrawer.BoundingBox = this.m_MapDrawer.BoundingBox;
                    MapDrawer.GridVisible = this.m_MapDrawer.GridVisible;
                    MapDrawer.Selection = this.m_MapDrawer.Selection;
                    MapDrawer.SelectionColor = this.m_MapDrawer.SelectionColor;
                    MapDrawer.SelectionVisible = this.m_MapDrawer.SelectionVisible;
                    MapDrawer.ZoomValue = this.m_MapDrawer.ZoomValue;
                }

                // Old handlers are removed so the retired drawer can no longer repaint this
                // control, change its busy state or raise its notifications here.
                if (this.m_MapDrawer != null)
                {
                    this.m_MapDrawer.PropertyChanged -= this.m_MapDrawer_PropertyChanged;
                    this.m_MapDrawer.OnRedraw -= this.m_MapDrawer_OnRedraw;
                    this.m_MapDrawer.OnBusyChanged -= this.m_MapDrawer_OnBusyChanged;
                }

                this.m_MapDrawer = MapDrawer;
                this.m_MapDrawer.PropertyChanged += this.m_MapDrawer_PropertyChanged;
                this.m_MapDrawer.OnRedraw += this.m_MapDrawer_OnRedraw;
                this.m_MapDrawer.OnBusyChanged += this.m_MapDrawer_OnBusyChanged;
                result = true;
            }
            catch (Exception)
            {
            }

            // Any exception, including a null MapDrawer failing at the first assignment, leaves
            // result false; if it happens before the swap the old drawer stays installed.
            return result;
        }

        /// <summary>
        /// The command methods share one shape: return false without a drawer, otherwise forward,
        /// invalidate and return the drawer's result.
        /// </summary>
        public bool FreeStart()
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.FreeStart();
            this.Invalidate();
            return result;
        }

        public bool SetCenterCoordinate(PointD CenterCoordinate)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.SetCenterCoordinate(CenterCoordinate);
            this.Invalidate();
            return result;
        }

        public bool SetCenterCoordinate(PointD CenterCoordinate, double ZoomValue)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.SetCenterCoordinate(CenterCoordinate, ZoomValue);
            this.Invalidate();
            return result;
        }

        /// <summary>
        /// MinWidth and MinHeight are passed on unchanged; their unit and meaning are set by the
        /// drawer.
        /// </summary>
        public bool SetCenterCoordinate(PointD CenterCoordinate, double MinWidth, double MinHeight)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.SetCenterCoordinate(CenterCoordinate, MinWidth, MinHeight);
            this.Invalidate();
            return result;
        }

        /// <summary>
        /// Without a drawer the out value is PointD.Empty and the result false, so callers must
        /// check the return value before using the point.
        /// </summary>
        public bool GetPixelPointInMercator(Point PixelXY, out PointD MercatorCoordinate)
        {
            if (!this.IsReady())
            {
                MercatorCoordinate = PointD.Empty;
                return false;
            }

            return this.m_MapDrawer.GetPixelPointInMercator(PixelXY, out MercatorCoordinate);
        }

        public bool ValidatePoint(Point PointToValidate)
        {
            if (!this.IsReady())
            {
                return false;
            }

            return this.m_MapDrawer.ValidatePoint(PointToValidate);
        }

        public bool GetValidMapArea(out Rectangle Rect)
        {
            if (!this.IsReady())
            {
                Rect = Rectangle.Empty;
                return false;
            }

            return this.m_MapDrawer.GetValidMapArea(out Rect);
        }

        /// <summary>
        /// Points outside the client area fail before the drawer is asked, and any exception from
        /// the conversion is swallowed and reported as false.
        /// </summary>
        public bool CalcCurserCoordinate(Point MouseCursor, out PointD MouseCoordinate)
        {
            Boolean result = false;
            MouseCoordinate = PointD.Empty;
            if (!this.ClientRectangle.Contains(MouseCursor))
            {
                return false;
            }

            try
            {
                if (this.GetPixelPointInMercator(MouseCursor, out MouseCoordinate))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public bool PanViewPixels(int DeltaXPixel, int DeltaYPixel)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.PanViewPixels(DeltaXPixel, DeltaYPixel);
            this.Invalidate();
            return result;
        }

        /// <summary>
        /// Unlike PanViewPixels, the step size here is chosen by the drawer.
        /// </summary>
        public bool PanViewSteps(int StepX, int StepY)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.PanViewSteps(StepX, StepY);
            this.Invalidate();
            return result;
        }

        public bool ZoomInOut(int Steps)
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.ZoomInOut(Steps);
            this.Invalidate();
            return result;
        }

        public bool Requery()
        {
            if (!this.IsReady())
            {
                return false;
            }

            Boolean result = this.m_MapDrawer.Requery();
            this.Invalidate();
            return result;
        }

        /// <summary>
        /// Unlike the other commands this does not invalidate; any repaint has to come from the
        /// drawer's OnRedraw event.
        /// </summary>
        public void ClearSelection()
        {
            if (!this.IsReady())
            {
                return;
            }

            this.m_MapDrawer.ClearSelection();
        }
        /// <summary>
        /// The guard used by nearly every member: a drawer must be installed.
        /// </summary>
        private bool IsReady()
        {
            return this.m_MapDrawer != null;
        }

        #endregion

        /// <summary>
        /// Drawer notifications are re-raised with this control as sender and the same property
        /// name, so bindings to this control see drawer-side changes.
        /// </summary>
        private void m_MapDrawer_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(String PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // The old buffer is released before a new one is made so bitmaps do not pile up across
            // resizes.
            if (this.m_FGBuffer != null)
            {
                this.m_FGBuffer.Dispose();
                this.m_FGBuffer = null;
            }

            // A zero width or height, as when the control is collapsed, leaves no buffer, since a
            // Bitmap cannot be created with a zero size.
            if (this.Size.Width > 0 && this.Size.Height > 0)
            {
                this.m_FGBuffer = new Bitmap(this.Size.Width, this.Size.Height);
            }

            base.OnResize(e);
            if (!this.IsReady())
            {
                return;
            }

            // The drawer learns the new size after the base handler has run.
            this.m_MapDrawer.OnSizeChanged(this.Size);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the GDI pens, brushes, formats and the paint buffer this control created.
            if (disposing)
            {
                this.m_CrosshairsPen.Dispose();
                this.m_ScaleBrush.Dispose();
                this.m_ScaleBackBrush.Dispose();
                this.m_ScalePen.Dispose();
                this.m_ScaleFormat.Dispose();
                this.m_CopyrightBrush.Dispose();
                this.m_CopyrightBackBrush.Dispose();
                this.m_CopyrightFormat.Dispose();
                if (this.m_FGBuffer != null)
                {
                    this.m_FGBuffer.Dispose();
                    this.m_FGBuffer = null;
                }
            }
            base.Dispose(disposing);
        }

        private void m_MapDrawer_OnRedraw(Object sender, EventArgs e)
        {
            // Any redraw request from the drawer simply invalidates the control, so painting still
            // goes through OnPaint.
            this.Invalidate();
        }

        private void m_MapDrawer_OnBusyChanged(Object sender, BusyChangedEventArgs e)
        {
            // Busy goes on: the current cursor is saved and the wait cursor shown; busy goes off:
            // the saved cursor is restored.
            this.m_IsBusy = e.IsBusy;
            if (!this.m_IsBusy)
            {
                this.Cursor = this.m_MouseCursor;
            }
            else
            {
                // The cursor is saved only when it is not already the wait cursor, so a second
                // busy signal cannot overwrite the saved cursor with the wait cursor.
                if (this.Cursor != Cursors.WaitCursor)
                {
                    this.m_MouseCursor = this.Cursor;
                }

                this.Cursor = Cursors.WaitCursor;
            }

            if (this.OnBusyChanged != null)
            {
                this.OnBusyChanged(this, e);
            }
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area from the buffer; skipping the
        /// background erase avoids flicker between the two.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void DrawCopyright(Graphics g)
        {
            try
            {
                // Example: with the 150-pixel scale width, a 600 by 400 control gives a box from x
                // 170 and y 370 that is 425 pixels wide and 30 high.
                this.m_CopyrightRect.X = this.m_ScaleMaxWidth + 20;
                this.m_CopyrightRect.Y = this.Height - this.m_CopyrightHeight;
                this.m_CopyrightRect.Width = this.Width - this.m_CopyrightRect.X - 5;
                this.m_CopyrightRect.Height = this.m_CopyrightHeight;

                if (!this.m_CopyrightRect.IsEmpty)
                {
                    // Line breaks are stripped so the text stays on the single line of the box;
                    // empty text falls back to DefaultCopyrightText.
                    String copyright = this.CopyrightInformation.Replace("\r", "").Replace("\n", "");
                    if (String.IsNullOrEmpty(copyright))
                    {
                        copyright = this.m_DefaultCopyrightText;
                    }

                    if (!String.IsNullOrEmpty(copyright))
                    {
                        g.DrawString(copyright, this.Font, this.m_CopyrightBrush, this.m_CopyrightRect, this.m_CopyrightFormat);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws a bar with end ticks whose length is a round ground distance no longer than the
        /// maximum bar width, labeled in m or km.
        /// </summary>
        private void DrawScale(Graphics g)
        {
            String unit = "m";
            String scaleText = String.Empty;
            try
            {
                // Reset each call because Width is replaced and Height halved further down.
                this.m_ScaleRect.X = 5;
                this.m_ScaleRect.Y = this.Height - this.m_ScaleHeight - 5;
                this.m_ScaleRect.Width = this.m_ScaleMaxWidth;
                this.m_ScaleRect.Height = this.m_ScaleHeight;

                int mid = this.m_ScaleRect.Top + (this.m_ScaleRect.Height / 2);

                Double mpx = this.MetersPerXPixel;

                PointD mercCenterCord;
                // Latitude is taken at the scale's left edge and the control's vertical middle,
                // converted through CalcCurserCoordinate; if that fails nothing is drawn.
                Point center = new Point(this.m_ScaleRect.X, this.Height / 2);
                if (this.CalcCurserCoordinate(center, out mercCenterCord))
                {
                    if (mpx != 0)
                    {
                        Double latitude = Tools.MercYToGeoLat(mercCenterCord.Y);
                        // Mercator stretches distances by 1/cos(latitude), so multiplying by
                        // cos(latitude) turns projected meters into ground meters.
                        Double factor = Math.Cos(latitude * Tools.rdPiDivBy180);

                        // max is the ground distance covered by the full 150-pixel bar.
                        Double max = mpx * factor * Convert.ToDouble(this.m_ScaleMaxWidth);

                        Double ten = 1;
                        Double magnitudeFactor = 1;
                        Double divider = 1;
                        Double moduleFactor = 0;
                        if (max > 0)
                        {
                            // log is the power of ten of max; from 1000 m upward the unit becomes
                            // km, the exponent drops by three and the divider becomes 1000.
                            Double log = Math.Floor(Math.Log(max) / Math.Log(10));
                            moduleFactor = log;
                            if (log > 2)
                            {
                                unit = " km";
                                log -= 3;
                                divider = 1000;
                            }

                            ten = Math.Pow(10, log);
                        }

                        if (moduleFactor > 0)
                        {
                            // magnitudeFactor scales max down to a single leading digit; for max
                            // below 10 it stays 1.
                            magnitudeFactor = 1 / Math.Pow(10, moduleFactor);
                        }

                        // Example: at 10 m per pixel on the equator max is 1500, log 3, km with
                        // divider 1000, ten 1, magnitudeFactor 0.001, scaleValue floor(1.5) times
                        // 1 = 1, so the bar is 1000 / 10 = 100 pixels labeled "1 km". At 0.5 m per
                        // pixel max is 75, log 1, ten 10, scaleValue 70, bar 140 pixels, label
                        // "70m".
                        Double scaleValue = (Math.Floor(max * magnitudeFactor) * ten);
                        max = scaleValue * divider;
                        // The rounded ground distance is turned back into projected meters before
                        // dividing by meters per pixel to get the bar length in pixels.
                        if (factor != 0)
                        {
                            max /= factor;
                        }

                        this.m_ScaleRect.Width = Convert.ToInt32(max / mpx);

                        if (!this.m_ScaleRect.IsEmpty)
                        {
                            scaleText = scaleValue.ToString() + unit;

                            g.DrawLine(this.m_ScalePen, this.m_ScaleRect.Left, this.m_ScaleRect.Top, this.m_ScaleRect.Left, this.m_ScaleRect.Bottom);
                            g.DrawLine(this.m_ScalePen, this.m_ScaleRect.Left, mid, this.m_ScaleRect.Right, mid);
                            g.DrawLine(this.m_ScalePen, this.m_ScaleRect.Right, this.m_ScaleRect.Top, this.m_ScaleRect.Right, this.m_ScaleRect.Bottom);

                            // Halving the height puts the label in the upper half, above the
                            // horizontal line drawn at mid.
                            this.m_ScaleRect.Height /= 2;

                            g.DrawString(scaleText, this.Font, this.m_ScaleBrush, this.m_ScaleRect, this.m_ScaleFormat);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Composes the frame in m_FGBuffer and copies it to the screen, so the map and overlays
        /// appear together.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = null;
            try
            {

                // In the designer or without a drawer a gray placeholder is drawn straight to the
                // screen instead.
                if (this.DesignMode || !this.IsReady())
                {
                    e.Graphics.FillRectangle(Brushes.Gray, this.ClientRectangle);
                    e.Graphics.DrawString("No drawer selected!", this.Font, Brushes.Black, this.ClientRectangle);
                    return;
                }

                // Checked before the buffer is created below so a zero-sized control never tries
                // to allocate a bitmap.
                if (this.ClientRectangle.IsEmpty)
                {
                    return;
                }

                if (this.m_FGBuffer == null)
                {
                    this.m_FGBuffer = new Bitmap(this.Size.Width, this.Size.Height);
                }

                g = Graphics.FromImage(this.m_FGBuffer);
                this.m_MapDrawer.DrawMap(g);

                if (this.m_bCrosshairsVisible)
                {
                    Int32 centerX = this.m_FGBuffer.Width / 2;
                    g.DrawLine(this.m_CrosshairsPen, centerX, 0, centerX, this.m_FGBuffer.Height);
                    Int32 centerY = this.m_FGBuffer.Height / 2;
                    g.DrawLine(this.m_CrosshairsPen, 0, centerY, this.m_FGBuffer.Width, centerY);
                }

                this.DrawScale(g);
                this.DrawCopyright(g);

                e.Graphics.DrawImageUnscaled(this.m_FGBuffer, 0, 0);

            }
            catch (Exception)
            {
                // Exceptions during painting are dropped; the finally block still disposes the
                // buffer's Graphics and calls base.OnPaint, also after the early returns above.
                return;
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
                base.OnPaint(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only left clicks pass, and pan or select clicks are dropped when their flag is off;
            // the none function is not filtered here and goes to the drawer.
            if (!this.IsReady() || e.Button != MouseButtons.Left
                || (this.m_CurrentMouseFunction == eMouseFunctions.pan && !this.m_MousePanningEnabled)
                || (this.m_CurrentMouseFunction == eMouseFunctions.select && !this.m_MouseSelectionEnabled))
            {
                return;
            }

            try
            {
                this.m_MapDrawer.MouseDown(e, this.m_CurrentMouseFunction);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Release is forwarded for any left button regardless of the enable flags, so the
            // drawer always sees the end of a left-button press.
            if (!this.IsReady() || e.Button != MouseButtons.Left)
            {
                return;
            }

            try
            {
                this.m_MapDrawer.MouseUp(e);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.IsReady())
            {
                return;
            }
            try
            {
                // Every move is forwarded with no button or flag check; the drawer decides what a
                // move means.
                this.m_MapDrawer.MouseMove(e);

            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.IsReady())
            {
                return;
            }

            try
            {
                this.m_MapDrawer.MouseLeave(e);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Taking focus on enter lets this control receive wheel events, which Windows Forms
            // sends to the focused control.
            if (!this.ContainsFocus)
            {
                this.Focus();
            }
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.IsReady())
            {
                return;
            }

            // Wheel input reaches the drawer only when both a drawer exists and MouseZoomEnabled
            // is set.
            if (!this.m_MouseZoomEnabled)
            {
                return;
            }

            try
            {
                this.m_MapDrawer.MouseWheel(e);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Global methods and definitions
    /// </summary>
    public static class Tools
    {
        #region World Constants
        /// <summary>
        /// Sphere radius used by every conversion below; Mercator X and Y are in the same unit as
        /// this radius.
        /// </summary>
        public const double rdEarthRadius = 6378137;
        public const double rdEarthCircumference = 40075016.68557849;
        public const double m_rd1_EarthCircum = 2.495320233665337E-08;
        public const double m_rd1_2_EarthCircum = 20037508.342789244;

        /// <summary>
        /// Latitude band the conversions clamp to; Mercator Y grows without bound toward the poles,
        /// so latitude must be cut off.
        /// </summary>
        public const double MinLatitude = -85.051128;
        public const double MaxLatitude = 85.051128;
        public const double MinLongitude = -180;
        public const double MaxLongitude = 180;

        /// <summary>
        /// Computed once when the class is first used, from the latitude limits; these are the
        /// bounds CheckMercatorY tests against.
        /// </summary>
        public static double MinMercatorY = GeoLatToMercY(MinLatitude);
        public static double MaxMercatorY = GeoLatToMercY(MaxLatitude);

        /// <summary>
        /// Degree-to-radian and radian-to-degree factors.
        /// </summary>
        public const double rdPiDivBy180 = Math.PI / 180.0;
        public const double rd180DivByPi = 180 / Math.PI;
        #endregion

        #region Static Methods
        public static void AdjustLongitude(ref double Longitude)
        {
            // Only values above 180 or at or below -180 are changed; the range (-180, 180] is left
            // as is.
            if (Longitude > MaxLongitude || Longitude <= MinLongitude)
            {
                // Whole multiples of 180 become 180, so -180 becomes 180; others wrap by halving
                // the angle, taking tan then atan and doubling, so 190 gives 2 times atan(tan 95°)
                // = -170.
                if (Longitude % MaxLongitude == 0)
                {
                    Longitude = MaxLongitude;
                }
                else
                {
                    Longitude = 2 * rd180DivByPi * Math.Atan(Math.Tan(Longitude * rdPiDivBy180 / 2));
                }
            }
        }

        /// <summary>
        /// Returns false when out of range and clamps to the nearer bound only if Adjust is set.
        /// </summary>
        public static bool CheckMercatorY(ref double YValue, bool Adjust)
        {
            Boolean result = true;

            if (YValue < MinMercatorY)
            {
                result = false;
                if (Adjust)
                {
                    YValue = MinMercatorY;
                }
            }
            else if (YValue > MaxMercatorY)
            {
                result = false;
                if (Adjust)
                {
                    YValue = MaxMercatorY;
                }
            }

            return result;
        }

        /// <summary>
        /// Example: 90 with Adjust true becomes 85.051128 and false is returned; a value inside the
        /// band is untouched and true is returned.
        /// </summary>
        public static bool CheckGeoLat(ref double Latitude, bool Adjust)
        {
            Boolean result = true;

            if (Latitude < MinLatitude)
            {
                result = false;
                if (Adjust)
                {
                    Latitude = MinLatitude;
                }
            }
            else if (Latitude > MaxLatitude)
            {
                result = false;
                if (Adjust)
                {
                    Latitude = MaxLatitude;
                }
            }

            return result;
        }

        /// <summary>
        /// Latitude is clamped first, so 90 gives the same Y as MaxLatitude instead of infinity; 0
        /// gives ln(tan 45°) times the radius = 0.
        /// </summary>
        public static double GeoLatToMercY(double Latitude)
        {
            if (Latitude > MaxLatitude)
            {
                Latitude = MaxLatitude;
            }
            else if (Latitude < MinLatitude)
            {
                Latitude = MinLatitude;
            }

            return Math.Log(Math.Tan(rdPiDivBy180 * Latitude / 2 + Math.PI / 4)) * rdEarthRadius;
        }

        /// <summary>
        /// Linear: longitude in radians times the radius, so 180 gives π times the radius; no
        /// wrapping is done here.
        /// </summary>
        public static double GeoLongToMercX(double Longitude)
        {
            return rdPiDivBy180 * Longitude * rdEarthRadius;
        }

        public static double MercYToGeoLat(double Y)
        {
            // Inverse of GeoLatToMercY, 2·atan(e^(Y/R)) − π/2 in degrees written as (atan −
            // π/4)/π·360; Y 0 gives 0, and results are clamped to the latitude band.
            Double result = ((Math.Atan(Math.Exp(Y / rdEarthRadius)) - (Math.PI / 4)) / Math.PI) * 360;
            if (result > MaxLatitude)
            {
                result = MaxLatitude;
            }
            else if (result < MinLatitude)
            {
                result = MinLatitude;
            }

            return result;
        }

        public static double MercXToGeoLong(double X)
        {
            // Inverse of GeoLongToMercX followed by AdjustLongitude, so X beyond the map edge
            // wraps around.
            Double result = rd180DivByPi * (X / rdEarthRadius);
            AdjustLongitude(ref result);
            return result;
        }

        /// <summary>
        /// Both axes are rounded to six decimal places; X holds longitude and Y latitude.
        /// </summary>
        public static PointD MercToGeo(PointD MercatorPoint)
        {
            PointD result = PointD.Empty;

            result.X = Math.Round(MercXToGeoLong(MercatorPoint.X), 6);
            result.Y = Math.Round(MercYToGeoLat(MercatorPoint.Y), 6);

            return result;
        }

        /// <summary>
        /// Rounds the Mercator meters to six decimal places; latitude is clamped by GeoLatToMercY,
        /// longitude is not wrapped.
        /// </summary>
        public static PointD GeoToMerc(PointD GeodecimalPoint)
        {
            PointD result = PointD.Empty;

            result.X = Math.Round(GeoLongToMercX(GeodecimalPoint.X), 6);
            result.Y = Math.Round(GeoLatToMercY(GeodecimalPoint.Y), 6);

            return result;
        }

        /// <summary>
        /// Corners are converted independently: Left and Right through longitude, Top and Bottom
        /// through latitude.
        /// </summary>
        public static RectD MercToGeo(RectD MercatorRect)
        {
            RectD result = new RectD();

            result.Left = Math.Round(MercXToGeoLong(MercatorRect.Left), 6);
            result.Top = Math.Round(MercYToGeoLat(MercatorRect.Top), 6);

            result.Right = Math.Round(MercXToGeoLong(MercatorRect.Right), 6);
            result.Bottom = Math.Round(MercYToGeoLat(MercatorRect.Bottom), 6);

            return result;
        }

        public static RectD GeoToMerc(RectD GeodecimalRect)
        {
            RectD result = new RectD();

            result.Left = Math.Round(GeoLongToMercX(GeodecimalRect.Left), 6);
            result.Top = Math.Round(GeoLatToMercY(GeodecimalRect.Top), 6);

            result.Right = Math.Round(GeoLongToMercX(GeodecimalRect.Right), 6);
            result.Bottom = Math.Round(GeoLatToMercY(GeodecimalRect.Bottom), 6);

            return result;
        }

        /// <summary>
        /// An empty rectangle yields (0, 0); otherwise X plus half the Width and Y plus half the
        /// Height, e.g. X 0 with Width 100 gives 50.
        /// </summary>
        public static PointD GetMercCenterCoordinate(RectD MercatorRect)
        {
            PointD result = new PointD(0, 0);

            if (!MercatorRect.IsEmpty)
            {
                result.X = MercatorRect.X + MercatorRect.Width / 2;
                result.Y = MercatorRect.Y + MercatorRect.Height / 2;
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Signature of the busy notification raised by drawers and re-raised by
    /// MapViewerControl.OnBusyChanged.
    /// </summary>
    public delegate void BusyChangedEventHandler(Object sender, BusyChangedEventArgs e);
}
