/*
 * Keeps a slippy-map view (a centre in Mercator meters, a whole zoom level and the control's pixel
 * size) and turns it into tile requests and drawing. Changes to centre, zoom or size go through
 * SetCenter and SetZoomLevel and then UpdateView, which asks the tile manager for the visible
 * tiles not yet held and raises OnRedraw. Tiles come back through ReceiveTiles, the callback
 * registered with the manager, and are stored in m_Tiles by tile index. DrawMap paints them offset
 * from the pixel position of tile (0, 0). A zoom change or a new manager discards every stored
 * tile, and the mouse methods drive panning and rubber-band selection.
 */
namespace Jalvanor.JalvaNor.Framework.Maps
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DataTypes;
    using MapServices;

    /// <summary>
    /// Map drawer of a slippy tile map: the tiles of the map tile manager, placed by their indexes
    /// around a center coordinate in Mercator meters at a whole zoom level.
    /// </summary>
    public class MapDrawerSlippy : IMapDrawerBase
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler OnRedraw;

        public event BusyChangedEventHandler OnBusyChanged;
        #endregion

        #region Members
        private MapTileManagerBase m_MapTileManager;
        /// <summary>
        /// Id returned by RegisterClient; it is passed back with each tile request and to
        /// RemoveClient when the manager is replaced.
        /// </summary>
        private int m_ClientID;

        /// <summary>
        /// Bitmaps owned by this drawer, keyed by tile index at m_ZoomLevel only; each is disposed
        /// when replaced in ReceiveTiles or dropped in ForgetTiles.
        /// </summary>
        private Dictionary<Point, Bitmap> m_Tiles = new Dictionary<Point, Bitmap>();
        /// <summary>
        /// Indexes requested but not yet received; IsBusy goes back to false once this list
        /// empties.
        /// </summary>
        private List<Point> m_PendingTiles = new List<Point>();
        private bool m_IsBusy;
        /// <summary>
        /// While set, UpdateView requests nothing and Redraw raises no event.
        /// </summary>
        private bool m_UpdateSuspended;

        /// <summary>
        /// Starts empty, so GetVisibleTiles fails and no tiles are requested before the first
        /// OnSizeChanged.
        /// </summary>
        private Size m_Size = Size.Empty;
        private int m_ZoomLevel;
        private PointD m_CenterCoordinate = new PointD(0, 0);
        private RectD m_BoundingBox = RectD.Empty;
        private RectD m_Selection = RectD.Empty;

        private bool m_GridVisible = false;
        private bool m_SelectionVisible = true;
        private Color m_BackColor = Color.White;
        private Color m_SelectionColor = Color.Red;
        private Color m_PreSelectionColor = Color.Orange;
        private Pen m_GridPen = new Pen(Color.Gray, 1f);

        private String m_MsgSelectionChangingTitle = "Selection";
        private String m_MsgSelectionChanging = "The selection will be changed. Continue?";

        private eMouseFunctions m_MouseFunction = eMouseFunctions.none;
        private Point m_MouseStart;
        private Point m_MouseLast;
        /// <summary>
        /// Pixel rectangle of a selection drag in progress, drawn by DrawMap; empty when no drag is
        /// shown.
        /// </summary>
        private Rectangle m_PreSelection = Rectangle.Empty;
        #endregion

        public MapDrawerSlippy()
        {
        }

        #region Properties
        public bool IsBusy
        {
            get
            {
                return this.m_IsBusy;
            }
        }

        public bool GridVisible
        {
            get
            {
                return this.m_GridVisible;
            }

            set
            {
                this.m_GridVisible = value;
                this.Redraw();
            }
        }

        public bool SelectionVisible
        {
            get
            {
                return this.m_SelectionVisible;
            }

            set
            {
                this.m_SelectionVisible = value;
                this.Redraw();
            }
        }

        public Color BackColor
        {
            get
            {
                return this.m_BackColor;
            }

            set
            {
                this.m_BackColor = value;
                this.Redraw();
            }
        }

        public Color SelectionColor
        {
            get
            {
                return this.m_SelectionColor;
            }

            set
            {
                this.m_SelectionColor = value;
                this.Redraw();
            }
        }

        public Color PreSelectionColor
        {
            get
            {
                return this.m_PreSelectionColor;
            }

            set
            {
                this.m_PreSelectionColor = value;
                this.Redraw();
            }
        }

        public RectD BoundingBox
        {
            get
            {
                return this.m_BoundingBox;
            }

            // Even when the box equals the current one, a non-empty box still recentres the view
            // and picks the zoom level that fits its width and height.
            set
            {
                if (!this.m_BoundingBox.Equals(value))
                {
                    this.m_BoundingBox = value;
                    this.OnPropertyChanged("BoundingBox");
                }

                if (!value.IsEmpty)
                {
                    this.SetCenterCoordinate(Tools.GetMercCenterCoordinate(value), value.Width, value.Height);
                }
            }
        }

        public PointD CenterCoordinate
        {
            get
            {
                return this.m_CenterCoordinate;
            }

            set
            {
                this.SetCenterCoordinate(value);
            }
        }

        public RectD Selection
        {
            get
            {
                return this.m_Selection;
            }

            set
            {
                if (!this.m_Selection.Equals(value))
                {
                    this.m_Selection = value;
                    this.OnPropertyChanged("Selection");
                    this.Redraw();
                }
            }
        }

        public double ZoomValue
        {
            get
            {
                return this.m_ZoomLevel;
            }

            // Convert.ToInt32 rounds half to even, so 2.5 gives level 2 and 3.5 gives 4; the view
            // is only updated when the clamped level differs from the current one.
            set
            {
                if (this.SetZoomLevel(Convert.ToInt32(value)))
                {
                    this.UpdateView();
                }
            }
        }

        public double MinZoomValue
        {
            get
            {
                return (this.m_MapTileManager != null) ? this.m_MapTileManager.MinZoomValue : 0;
            }
        }

        public double MaxZoomValue
        {
            get
            {
                return (this.m_MapTileManager != null) ? this.m_MapTileManager.MaxZoomValue : 0;
            }
        }

        /// <summary>
        /// Derived from the zoom level alone; for example, if CalcMaxTile gives 4 tiles and tiles
        /// are 256 pixels wide, one pixel covers the earth circumference divided by 1024.
        /// </summary>
        public double MetersPerXPixel
        {
            get
            {
                return CalcMetersPerPixel(this.m_ZoomLevel, MapTileManagerBase.TileSize.Width);
            }
        }

        public double MetersPerYPixel
        {
            get
            {
                return CalcMetersPerPixel(this.m_ZoomLevel, MapTileManagerBase.TileSize.Height);
            }
        }

        public MapTileManagerBase MapTileManager
        {
            get
            {
                return this.m_MapTileManager;
            }

            // Order matters: the old client is unregistered and its tiles disposed before the new
            // manager is set, then the zoom level is clamped to the new manager's range (0 with no
            // manager). No tiles are requested here; a later FreeStart, Requery or view change
            // does that.
            set
            {
                if (this.m_MapTileManager != null)
                {
                    this.m_MapTileManager.RemoveClient(this.m_ClientID);
                    this.m_ClientID = 0;
                }

                this.ForgetTiles();
                this.m_MapTileManager = value;
                if (this.m_MapTileManager != null)
                {
                    this.m_ClientID = this.m_MapTileManager.RegisterClient(this.ReceiveTiles);
                }

                this.SetZoomLevel(this.m_ZoomLevel);
            }
        }

        public string CopyrightInformation
        {
            get
            {
                return (this.m_MapTileManager != null) ? this.m_MapTileManager.CopyrightInformation : String.Empty;
            }
        }
        #endregion

        #region TranslatableStrings
        public string MsgSelectionChangingTitle
        {
            set
            {
                this.m_MsgSelectionChangingTitle = value;
            }
        }

        public string MsgSelectionChanging
        {
            set
            {
                this.m_MsgSelectionChanging = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Pairs with ResumeUpdate; changes made in between update state but request no tiles and
        /// raise no OnRedraw.
        /// </summary>
        public void SuspendUpdate()
        {
            this.m_UpdateSuspended = true;
        }

        /// <summary>
        /// Redraws skipped while suspended are dropped, not queued, so pass true to request tiles
        /// and redraw once for all batched changes.
        /// </summary>
        public void ResumeUpdate(bool Update)
        {
            this.m_UpdateSuspended = false;
            if (Update)
            {
                this.UpdateView();
            }
        }

        /// <summary>
        /// Picks a starting view: it fits the bounding box if one is set, otherwise it uses the
        /// minimum zoom and either the world centre (online) or the centre of the tile the manager
        /// reports (offline). It returns false without a manager or when no offline tile is found.
        /// </summary>
        public bool FreeStart()
        {
            if (this.m_MapTileManager == null)
            {
                return false;
            }

            int minZoom = this.m_MapTileManager.MinZoomValue;
            if (!this.m_BoundingBox.IsEmpty)
            {
                this.SetZoomLevel(this.CalcZoomLevel(Math.Abs(this.m_BoundingBox.Width), Math.Abs(this.m_BoundingBox.Height)));
                this.SetCenter(Tools.GetMercCenterCoordinate(this.m_BoundingBox));
            }
            else if (this.m_MapTileManager.IsOnlineMode)
            {
                this.SetZoomLevel(minZoom);
                this.SetCenter(new PointD(0, 0));
            }
            else
            {
                int tileX = this.m_MapTileManager.GetCenterTileIndexX(minZoom);
                // The row is only queried for a valid column; -1 in either index means no tile to
                // start on.
                int tileY = (tileX < 0) ? -1 : this.m_MapTileManager.GetCenterTileIndexY(minZoom, tileX);
                if (tileY < 0)
                {
                    return false;
                }

                // Tile columns run east from the west edge at minus half the circumference and
                // rows run south from the north edge at plus half, hence the flipped Y; with 2
                // tiles per side, tile (1, 0) is centred at a quarter of the circumference east
                // and a quarter north.
                double tileMeters = Tools.rdEarthCircumference / MapTileManagerBase.CalcMaxTile(minZoom);
                this.SetZoomLevel(minZoom);
                this.SetCenter(new PointD((tileX + 0.5) * tileMeters - Tools.m_rd1_2_EarthCircum, Tools.m_rd1_2_EarthCircum - (tileY + 0.5) * tileMeters));
            }

            this.UpdateView();
            return true;
        }

        public bool SetCenterCoordinate(PointD CenterCoordinate)
        {
            this.SetCenter(CenterCoordinate);
            this.UpdateView();
            return true;
        }

        public bool SetCenterCoordinate(PointD CenterCoordinate, double ZoomValue)
        {
            this.SetZoomLevel(Convert.ToInt32(ZoomValue));
            return this.SetCenterCoordinate(CenterCoordinate);
        }

        public bool SetCenterCoordinate(PointD CenterCoordinate, double MinWidth, double MinHeight)
        {
            this.SetZoomLevel(this.CalcZoomLevel(Math.Abs(MinWidth), Math.Abs(MinHeight)));
            return this.SetCenterCoordinate(CenterCoordinate);
        }

        /// <summary>
        /// The coordinate is computed for any pixel, even off the map; the return value only tells
        /// whether the pixel lies in the valid map area. Y is subtracted because pixel rows grow
        /// downward while Mercator Y grows northward.
        /// </summary>
        public bool GetPixelPointInMercator(Point PixelXY, out PointD MercatorCoordinate)
        {
            MercatorCoordinate = new PointD(
                this.m_CenterCoordinate.X + (PixelXY.X - this.m_Size.Width / 2) * this.MetersPerXPixel,
                this.m_CenterCoordinate.Y - (PixelXY.Y - this.m_Size.Height / 2) * this.MetersPerYPixel);
            return this.ValidatePoint(PixelXY);
        }

        public bool ValidatePoint(Point PointToValidate)
        {
            Rectangle validArea;
            return this.GetValidMapArea(out validArea) && validArea.Contains(PointToValidate);
        }

        /// <summary>
        /// Intersects the control's client area with the pixel extent of the whole world at the
        /// current zoom. For example, with an 800-pixel view, origin.X at -100 and a 512-pixel
        /// world, left is 0 and right is min(800, 412) = 412. It returns false when they do not
        /// overlap.
        /// </summary>
        public bool GetValidMapArea(out Rectangle Rect)
        {
            Point origin = this.GetTileOrigin();
            double worldWidth = MapTileManagerBase.TileSize.Width * MapTileManagerBase.CalcMaxTile(this.m_ZoomLevel);
            double worldHeight = MapTileManagerBase.TileSize.Height * MapTileManagerBase.CalcMaxTile(this.m_ZoomLevel);

            int left = Math.Max(0, origin.X);
            int top = Math.Max(0, origin.Y);
            int right = (int)Math.Min(this.m_Size.Width, origin.X + worldWidth);
            int bottom = (int)Math.Min(this.m_Size.Height, origin.Y + worldHeight);

            if (right <= left || bottom <= top)
            {
                Rect = Rectangle.Empty;
                return false;
            }

            Rect = Rectangle.FromLTRB(left, top, right, bottom);
            return true;
        }

        /// <summary>
        /// Positive DeltaXPixel moves the centre east and positive DeltaYPixel moves it south,
        /// matching screen directions.
        /// </summary>
        public bool PanViewPixels(int DeltaXPixel, int DeltaYPixel)
        {
            return this.SetCenterCoordinate(new PointD(
                this.m_CenterCoordinate.X + DeltaXPixel * this.MetersPerXPixel,
                this.m_CenterCoordinate.Y - DeltaYPixel * this.MetersPerYPixel));
        }

        /// <summary>
        /// One step is one tile width or height in pixels.
        /// </summary>
        public bool PanViewSteps(int StepX, int StepY)
        {
            return this.PanViewPixels(StepX * MapTileManagerBase.TileSize.Width, StepY * MapTileManagerBase.TileSize.Height);
        }

        /// <summary>
        /// Returns false and leaves the view untouched when clamping keeps the level unchanged, for
        /// example when already at the maximum zoom.
        /// </summary>
        public bool ZoomInOut(int Steps)
        {
            if (!this.SetZoomLevel(this.m_ZoomLevel + Steps))
            {
                return false;
            }

            this.UpdateView();
            return true;
        }

        public void OnSizeChanged(Size NewSize)
        {
            this.m_Size = NewSize;
            this.UpdateView();
        }

        /// <summary>
        /// Layers are painted in order (background, tiles, grid, selection, pre-selection), so each
        /// later layer draws over the earlier ones. Tile positions come from the rounded tile
        /// origin plus index times tile size.
        /// </summary>
        public void DrawMap(Graphics g)
        {
            using (SolidBrush backBrush = new SolidBrush(this.m_BackColor))
            {
                g.FillRectangle(backBrush, 0, 0, this.m_Size.Width, this.m_Size.Height);
            }

            Size tileSize = MapTileManagerBase.TileSize;
            Point origin = this.GetTileOrigin();
            foreach (KeyValuePair<Point, Bitmap> tile in this.m_Tiles)
            {
                g.DrawImage(tile.Value, origin.X + tile.Key.X * tileSize.Width, origin.Y + tile.Key.Y * tileSize.Height, tileSize.Width, tileSize.Height);
            }

            int startX = 0, startY = 0, stopX = 0, stopY = 0;
            // The grid covers the visible tile range even where no bitmap has arrived yet.
            if (this.m_GridVisible && this.GetVisibleTiles(ref startX, ref startY, ref stopX, ref stopY))
            {
                for (int x = startX; x <= stopX; x++)
                {
                    for (int y = startY; y <= stopY; y++)
                    {
                        g.DrawRectangle(this.m_GridPen, origin.X + x * tileSize.Width, origin.Y + y * tileSize.Height, tileSize.Width, tileSize.Height);
                    }
                }
            }

            if (this.m_SelectionVisible && !this.m_Selection.IsEmpty)
            {
                // Selection Top lies north of Bottom, so its corner maps above the other; Min and
                // Abs normalise the rectangle whichever way round the corners fall.
                PointF corner1 = this.MercatorToPixel(this.m_Selection.Left, this.m_Selection.Top);
                PointF corner2 = this.MercatorToPixel(this.m_Selection.Right, this.m_Selection.Bottom);
                using (Pen selectionPen = new Pen(this.m_SelectionColor, 2f))
                {
                    g.DrawRectangle(selectionPen, Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y), Math.Abs(corner2.X - corner1.X), Math.Abs(corner2.Y - corner1.Y));
                }
            }

            if (!this.m_PreSelection.IsEmpty)
            {
                using (Pen preSelectionPen = new Pen(this.m_PreSelectionColor, 1f))
                {
                    g.DrawRectangle(preSelectionPen, this.m_PreSelection);
                }
            }
        }

        /// <summary>
        /// Only records the drag start and mode; panning or selecting happens in MouseMove and
        /// MouseUp.
        /// </summary>
        public void MouseDown(MouseEventArgs e, eMouseFunctions MouseFunction)
        {
            this.m_MouseFunction = MouseFunction;
            this.m_MouseStart = e.Location;
            this.m_MouseLast = e.Location;
            this.m_PreSelection = Rectangle.Empty;
        }

        public void MouseUp(MouseEventArgs e)
        {
            if (this.m_MouseFunction == eMouseFunctions.select)
            {
                // The drag rectangle is taken from the release point, so the final pointer
                // position counts even without a last MouseMove.
                Rectangle area = this.GetMouseRectangle(e.Location);
                this.m_PreSelection = Rectangle.Empty;
                // A click without a drag gives zero width or height and leaves the selection
                // unchanged.
                if (area.Width > 0 && area.Height > 0)
                {
                    PointD northWest;
                    PointD southEast;
                    this.GetPixelPointInMercator(area.Location, out northWest);
                    this.GetPixelPointInMercator(new Point(area.Right, area.Bottom), out southEast);

                    RectD selection = new RectD();
                    selection.Left = northWest.X;
                    selection.Top = northWest.Y;
                    selection.Right = southEast.X;
                    selection.Bottom = southEast.Y;

                    // The confirmation dialog appears only when replacing an existing selection;
                    // answering No keeps the old one.
                    if (this.m_Selection.IsEmpty
                        || MessageBox.Show(this.m_MsgSelectionChanging, this.m_MsgSelectionChangingTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        this.Selection = selection;
                    }
                }

                // Redraws even when nothing was selected, so the cleared pre-selection rectangle
                // disappears.
                this.Redraw();
            }

            this.m_MouseFunction = eMouseFunctions.none;
        }

        public void MouseMove(MouseEventArgs e)
        {
            if (this.m_MouseFunction == eMouseFunctions.pan)
            {
                // The delta is taken from the previous move, not the drag start, so each move pans
                // only the new distance.
                int deltaX = e.X - this.m_MouseLast.X;
                int deltaY = e.Y - this.m_MouseLast.Y;
                this.m_MouseLast = e.Location;
                if (deltaX != 0 || deltaY != 0)
                {
                    // Negated so the map follows the pointer: dragging 10 pixels right moves the
                    // centre 10 pixels' worth west.
                    this.PanViewPixels(-deltaX, -deltaY);
                }
            }
            else if (this.m_MouseFunction == eMouseFunctions.select)
            {
                this.m_PreSelection = this.GetMouseRectangle(e.Location);
                this.Redraw();
            }
        }

        /// <summary>
        /// Cancels any drag; a selection drag that leaves the control is discarded without changing
        /// Selection.
        /// </summary>
        public void MouseLeave(EventArgs e)
        {
            this.m_MouseFunction = eMouseFunctions.none;
            if (!this.m_PreSelection.IsEmpty)
            {
                this.m_PreSelection = Rectangle.Empty;
                this.Redraw();
            }
        }

        public void MouseWheel(MouseEventArgs e)
        {
            // One standard wheel notch (Delta 120) is one zoom level and 240 is two; the integer
            // division turns deltas below 120 into 0 steps, which ZoomInOut ignores.
            this.ZoomInOut(e.Delta / 120);
        }

        /// <summary>
        /// Drops every stored tile and requests the visible ones again; it fails without a manager
        /// or before the control has a size.
        /// </summary>
        public bool Requery()
        {
            if (this.m_MapTileManager == null || this.m_Size.Width <= 0 || this.m_Size.Height <= 0)
            {
                return false;
            }

            this.ForgetTiles();
            this.UpdateView();
            return true;
        }

        public void ClearSelection()
        {
            this.Selection = RectD.Empty;
        }
        #endregion

        #region Private Methods
        private void ReceiveTiles(List<MapTile> MapTiles)
        {
            foreach (MapTile tile in MapTiles)
            {
                // Tiles for another zoom level, which can arrive after the level changed, and
                // tiles without bitmap data are skipped.
                if (tile.Zoom != this.m_ZoomLevel || tile.Data == null)
                {
                    continue;
                }

                Bitmap oldTile;
                // A tile received again replaces the stored one, whose bitmap is disposed first.
                if (this.m_Tiles.TryGetValue(tile.TileIndex, out oldTile))
                {
                    oldTile.Dispose();
                }

                this.m_Tiles[tile.TileIndex] = tile.Data;
                this.m_PendingTiles.Remove(tile.TileIndex);
            }

            // Busy is cleared only once every requested tile has arrived; the view redraws after
            // each batch regardless.
            if (this.m_PendingTiles.Count == 0)
            {
                this.SetBusy(false);
            }

            this.Redraw();
        }

        private void RequestTiles()
        {
            // Without a manager, a map service or a visible range, nothing is requested and the
            // busy state is left as it was.
            int startX = 0, startY = 0, stopX = 0, stopY = 0;
            if (this.m_MapTileManager == null || this.m_MapTileManager.MapService == null
                || !this.GetVisibleTiles(ref startX, ref startY, ref stopX, ref stopY))
            {
                return;
            }

            List<MapTile> requestedTiles = new List<MapTile>();
            // The pending list is rebuilt from scratch, so it lists only the visible tiles missing
            // for the current view.
            this.m_PendingTiles.Clear();
            for (int x = startX; x <= stopX; x++)
            {
                for (int y = startY; y <= stopY; y++)
                {
                    Point index = new Point(x, y);
                    if (!this.m_Tiles.ContainsKey(index))
                    {
                        requestedTiles.Add(new MapTile(this.m_ZoomLevel, index));
                        this.m_PendingTiles.Add(index);
                    }
                }
            }

            if (requestedTiles.Count > 0)
            {
                this.m_MapTileManager.RequestTilesAsync(this.m_ClientID, true, requestedTiles);
            }

            // Busy is set true only when something was actually requested.
            this.SetBusy(requestedTiles.Count > 0);
        }

        /// <summary>
        /// Tile indexes of the visible range at the current zoom level, read at the pixel centres of
        /// the view's edges.
        /// </summary>
        private bool GetVisibleTiles(ref int StartX, ref int StartY, ref int StopX, ref int StopY)
        {
            if (this.m_Size.Width <= 0 || this.m_Size.Height <= 0)
            {
                return false;
            }

            // The halves come from integer division, so a width of 801 gives 400.
            double halfWidth = this.m_Size.Width / 2;
            double halfHeight = this.m_Size.Height / 2;
            RectD view = new RectD();
            // The edges are read at pixel centres (0.5 in from each side); for an 800-pixel width
            // that is 399.5 pixels either side of the centre, so a boundary lying exactly on the
            // view edge does not pull in an extra tile.
            view.Left = this.m_CenterCoordinate.X + (0.5 - halfWidth) * this.MetersPerXPixel;
            view.Top = this.m_CenterCoordinate.Y - (0.5 - halfHeight) * this.MetersPerYPixel;
            view.Right = this.m_CenterCoordinate.X + (this.m_Size.Width - 0.5 - halfWidth) * this.MetersPerXPixel;
            view.Bottom = this.m_CenterCoordinate.Y - (this.m_Size.Height - 0.5 - halfHeight) * this.MetersPerYPixel;

            return MapTileManagerBase.CalcStartTileIndexXY(this.m_ZoomLevel, view, ref StartX, ref StartY, ref StopX, ref StopY);
        }

        /// <summary>
        /// Pixel position of the upper left corner of tile (0, 0).
        /// </summary>
        private Point GetTileOrigin()
        {
            // The world's north-west corner is at (minus half, plus half) the circumference;
            // rounding puts every tile on whole pixels.
            PointF origin = this.MercatorToPixel(-Tools.m_rd1_2_EarthCircum, Tools.m_rd1_2_EarthCircum);
            return new Point((int)Math.Round(origin.X), (int)Math.Round(origin.Y));
        }

        private PointF MercatorToPixel(double X, double Y)
        {
            // Inverse of GetPixelPointInMercator, kept in floating point for drawing the
            // selection.
            return new PointF(
                (float)(this.m_Size.Width / 2 + (X - this.m_CenterCoordinate.X) / this.MetersPerXPixel),
                (float)(this.m_Size.Height / 2 - (Y - this.m_CenterCoordinate.Y) / this.MetersPerYPixel));
        }

        private Rectangle GetMouseRectangle(Point MouseLocation)
        {
            // Normalises the drag so the rectangle is the same whichever direction the pointer
            // moved from the start point.
            return Rectangle.FromLTRB(
                Math.Min(this.m_MouseStart.X, MouseLocation.X),
                Math.Min(this.m_MouseStart.Y, MouseLocation.Y),
                Math.Max(this.m_MouseStart.X, MouseLocation.X),
                Math.Max(this.m_MouseStart.Y, MouseLocation.Y));
        }

        /// <summary>
        /// Meters that one pixel of a tile with TilePixels pixels per side covers at a zoom level.
        /// </summary>
        private static double CalcMetersPerPixel(int Level, int TilePixels)
        {
            // The earth circumference spread over the pixel count of one row of tiles at the
            // level.
            return Tools.rdEarthCircumference / (TilePixels * MapTileManagerBase.CalcMaxTile(Level));
        }

        /// <summary>
        /// Highest zoom level whose view still shows MinWidth by MinHeight meters, else the lowest.
        /// </summary>
        private int CalcZoomLevel(double MinWidth, double MinHeight)
        {
            int minZoom = Convert.ToInt32(this.MinZoomValue);
            // Searches from the highest level down, stopping above the minimum, and takes the
            // first level whose view is wide and tall enough. Tile width is used for both axes.
            // With a zero view size, any non-zero extent fails every test and the minimum is
            // returned.
            for (int level = Convert.ToInt32(this.MaxZoomValue); level > minZoom; level--)
            {
                double metersPerPixel = CalcMetersPerPixel(level, MapTileManagerBase.TileSize.Width);
                if (this.m_Size.Width * metersPerPixel >= MinWidth && this.m_Size.Height * metersPerPixel >= MinHeight)
                {
                    return level;
                }
            }

            return minZoom;
        }

        private bool SetZoomLevel(int Level)
        {
            // The level is clamped to the manager's range, so out-of-range requests snap to the
            // nearest limit.
            Level = Math.Max(Convert.ToInt32(this.MinZoomValue), Math.Min(Convert.ToInt32(this.MaxZoomValue), Level));
            if (Level == this.m_ZoomLevel)
            {
                return false;
            }

            this.m_ZoomLevel = Level;
            // Stored tiles belong to the old level and are dropped; callers must run UpdateView
            // themselves to fetch new ones.
            this.ForgetTiles();
            this.OnPropertyChanged("ZoomValue");
            return true;
        }

        private void SetCenter(PointD Center)
        {
            // X is clamped to the world's width; Y is passed to Tools.CheckMercatorY before use.
            double x = Math.Max(-Tools.m_rd1_2_EarthCircum, Math.Min(Tools.m_rd1_2_EarthCircum, Center.X));
            double y = Center.Y;
            Tools.CheckMercatorY(ref y, true);

            // PropertyChanged is raised only when the centre actually moves.
            if (x != this.m_CenterCoordinate.X || y != this.m_CenterCoordinate.Y)
            {
                this.m_CenterCoordinate = new PointD(x, y);
                this.OnPropertyChanged("CenterCoordinate");
            }
        }

        private void ForgetTiles()
        {
            // Bitmaps are disposed here because m_Tiles owns them.
            foreach (Bitmap tile in this.m_Tiles.Values)
            {
                tile.Dispose();
            }

            this.m_Tiles.Clear();
            this.m_PendingTiles.Clear();
            // Busy goes false because no request is outstanding after the pending list is cleared.
            this.SetBusy(false);
        }

        private void UpdateView()
        {
            if (this.m_UpdateSuspended)
            {
                return;
            }

            this.RequestTiles();
            this.Redraw();
        }

        private void SetBusy(bool IsBusy)
        {
            // OnBusyChanged fires only on a transition, never twice for the same state.
            if (this.m_IsBusy != IsBusy)
            {
                this.m_IsBusy = IsBusy;
                if (this.OnBusyChanged != null)
                {
                    this.OnBusyChanged(this, new BusyChangedEventArgs(IsBusy));
                }
            }
        }

        private void Redraw()
        {
            // Suppressed while updates are suspended; the view is not redrawn until an event is
            // raised later.
            if (!this.m_UpdateSuspended && this.OnRedraw != null)
            {
                this.OnRedraw(this, EventArgs.Empty);
            }
        }

        private void OnPropertyChanged(String PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion
    }
}
