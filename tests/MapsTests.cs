using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Jalvanor.JalvaNor.Framework.DataTypes;
using Jalvanor.JalvaNor.Framework.Maps;
using Jalvanor.JalvaNor.Framework.MapServices;
using Jalvanor.JalvaNor.Framework.Stubs;
using Xunit;

namespace Jalvanor.JalvaNor.Framework.Tests
{
    /// <summary>
    /// A MapViewerControl whose mouse input the test gives, as the window system would.
    /// </summary>
    internal class MouseMapViewer : MapViewerControl
    {
        /// <summary>
        /// Each method calls the protected handler directly, so tests can press, drag and release
        /// without a real pointer; all three use the left button.
        /// </summary>
        public void Press(int X, int Y) { this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0)); }
        public void Drag(int X, int Y) { this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, X, Y, 0)); }
        public void Release(int X, int Y) { this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0)); }
        /// <summary>
        /// The wheel always acts at (10, 10) with no button held; a delta of 120 is one notch in
        /// Windows Forms.
        /// </summary>
        public void Wheel(int Delta) { this.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 10, 10, Delta)); }
    }

    public class MapViewerTests : IDisposable
    {
        /// <summary>
        /// The tests use Half as the Mercator coordinate of the world's east and north edges, so
        /// the world spans -Half..Half on both axes.
        /// </summary>
        private const double Half = Tools.m_rd1_2_EarthCircum;
        private Form m_Form = new Form();
        private MouseMapViewer m_Viewer = new MouseMapViewer();
        private string m_Folder = TestHelpers.NewTempFolder();
        private MapTileManagerBase m_Manager;

        public MapViewerTests()
        {
            TestHelpers.UseUIContext();
            this.m_Manager = new MapTileManagerBase();
            // Hidden crosshairs cannot cover the pixels that the tests check near the centre of
            // the view.
            this.m_Viewer.CrosshairsVisible = false;
            this.m_Viewer.Size = new Size(512, 512);
            this.m_Form.ClientSize = new Size(512, 512);
            this.m_Form.Controls.Add(this.m_Viewer);
            this.m_Viewer.MapTileManager = this.m_Manager;
        }

        public void Dispose()
        {
            // The manager's work is stopped first, so no tiles arrive for a viewer whose form is
            // already gone.
            this.m_Manager.QuitDoWork();
            this.m_Form.Dispose();
            Directory.Delete(this.m_Folder, true);
        }

        private static Color TileColor(int Zoom, int X, int Y)
        {
            // Every cached tile gets its own colour: for X, Y up to 3 and zoom 1 or 2 the parts
            // stay within 40..190 and 100..160, and tile (1, 0, 0) is (40, 40, 100).
            return Color.FromArgb(255, 40 + 50 * X, 40 + 50 * Y, 40 + 60 * Zoom);
        }

        /// <summary>Writes a cache base/Cache/z/x/y.png with every tile of zoom levels 1 and 2.</summary>
        private void SetOffline()
        {
            // Level 1 has 2 by 2 tiles and level 2 has 4 by 4, so 20 files are written under
            // Cache/z/x.
            for (int zoom = 1; zoom <= 2; zoom++)
            {
                for (int x = 0; x < (1 << zoom); x++)
                {
                    for (int y = 0; y < (1 << zoom); y++)
                    {
                        string folder = Path.Combine(this.m_Folder, "Cache", zoom.ToString(), x.ToString());
                        Directory.CreateDirectory(folder);
                        using (Bitmap tile = new Bitmap(256, 256))
                        using (Graphics g = Graphics.FromImage(tile))
                        {
                            g.Clear(TileColor(zoom, x, y));
                            tile.Save(Path.Combine(folder, y + ".png"), ImageFormat.Png);
                        }
                    }
                }
            }
            List<MapServiceItem> services = new List<MapServiceItem>();
            // The service allows levels 0..18, yet the viewer ends up with 1..2, the levels
            // actually found in the cache folder named like the service.
            services.Add(new MapServiceItem("Cache", String.Empty, true, 1, 0, 18, String.Empty));
            Assert.True(this.m_Manager.SetMapServiceOffline(this.m_Folder, services, "Cache"));
        }

        private Bitmap ShowAndSnapshot()
        {
            // The assert fails if the viewer is still busy when PumpUntil gives up after its 20000
            // limit.
            Assert.True(TestHelpers.PumpUntil(() => !this.m_Viewer.IsBusy, 20000));
            return TestHelpers.Snapshot(this.m_Viewer);
        }

        [Fact]
        public void OfflineFreeStartShowsTheCachedAreaAtItsLowestLevel()
        {
            this.SetOffline();
            Assert.Equal(1, this.m_Viewer.MinZoomValue);
            Assert.Equal(2, this.m_Viewer.MaxZoomValue);

            Assert.True(this.m_Viewer.FreeStart());

            // The centre tile of the cache at level 1 is (0, 0): its centre is the view's centre.
            Assert.Equal(1, this.m_Viewer.ZoomValue);
            // At level 1, tile (0, 0) spans -Half..0 in X and Half..0 in Y, so its centre is
            // (-Half/2, Half/2).
            Assert.Equal(-Half / 2, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(Half / 2, this.m_Viewer.CenterCoordinate.Y, 3);
            using (Bitmap shot = this.ShowAndSnapshot())
            {
                // With that tile centred, it covers pixels 128..383, so (400, 130) falls in tile
                // (1, 0), (130, 400) in tile (0, 1), and (100, 100) north-west of the world shows
                // white.
                TestHelpers.AssertColor(TileColor(1, 0, 0), shot.GetPixel(130, 130));
                TestHelpers.AssertColor(TileColor(1, 1, 0), shot.GetPixel(400, 130));
                TestHelpers.AssertColor(TileColor(1, 0, 1), shot.GetPixel(130, 400));
                TestHelpers.AssertColor(Color.White, shot.GetPixel(100, 100));
            }

            // A cache from level 7 on holds 128 X folders; its centre is found among them all.
            for (int x = 0; x < 128; x++)
            {
                Directory.CreateDirectory(Path.Combine(this.m_Folder, "Deep", "7", x.ToString()));
            }
            File.WriteAllText(Path.Combine(this.m_Folder, "Deep", "7", "63", "40.png"), "tile");
            List<MapServiceItem> services = new List<MapServiceItem>();
            services.Add(new MapServiceItem("Deep", String.Empty, true, 1, 0, 18, String.Empty));
            Assert.True(this.m_Manager.SetMapServiceOffline(this.m_Folder, services, "Deep"));
            Assert.True(this.m_Viewer.FreeStart());
            Assert.Equal(7, this.m_Viewer.ZoomValue);
            // One level-7 tile is 1/128 of the circumference, so the centre of tile (63, 40) lies
            // 63.5 tiles east of -Half and 40.5 tiles south of Half.
            double size = Tools.rdEarthCircumference / 128;
            Assert.Equal(63.5 * size - Half, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(Half - 40.5 * size, this.m_Viewer.CenterCoordinate.Y, 3);
        }

        [Fact]
        public void OfflineTileMissingFromTheCacheShowsAsGreyPlaceholder()
        {
            this.SetOffline();
            // Centring on (-Half/4, Half/4) at level 2 puts tile (1, 1), the deleted one, under
            // the centre; it spans pixels 128..383, so pixel 255 shows the placeholder and pixel
            // 100 shows tile (0, 1).
            File.Delete(Path.Combine(this.m_Folder, "Cache", "2", "1", "1.png"));

            Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(-Half / 4, Half / 4), 2));
            using (Bitmap shot = this.ShowAndSnapshot())
            {
                TestHelpers.AssertColor(Color.DarkGray, shot.GetPixel(255, 250));
                TestHelpers.AssertColor(TileColor(2, 0, 1), shot.GetPixel(100, 250));
            }

            // A request whose list the client changes while it is served ends alone; the next one is served.
            List<MapTile> received = new List<MapTile>();
            // The callback receives each batch of tiles the manager delivers to this client.
            int client = this.m_Manager.RegisterClient(delegate(List<MapTile> Tiles) { received.AddRange(Tiles); });
            List<MapTile> many = new List<MapTile>();
            // None of these level-10 tiles is in the cache, which holds levels 1 and 2 only.
            for (int i = 0; i < 1000; i++) many.Add(new MapTile(10, new Point(i, 0)));
            this.m_Manager.RequestTilesAsync(client, false, many);
            Assert.True(TestHelpers.PumpUntil(() => received.Count > 0, 20000));
            many.Add(new MapTile(10, new Point(0, 1)));
            this.m_Manager.RequestTilesAsync(client, false, new List<MapTile> { new MapTile(2, new Point(0, 1)) });
            Assert.True(TestHelpers.PumpUntil(() => received.Exists(t => t.Zoom == 2), 20000));
            // Fewer than 1000 tiles shows that the first request stopped early instead of running
            // through its whole list.
            Assert.True(received.Count < 1000);
            TestHelpers.AssertColor(TileColor(2, 0, 1), received.Find(t => t.Zoom == 2).Data.GetPixel(5, 5));
        }

        [Fact]
        public void OnlineFreeStartShowsTheTilesOfTheServerAroundTheOrigin()
        {
            using (TileServer server = new TileServer(TestHelpers.FreePort()))
            {
                List<MapServiceItem> services = new List<MapServiceItem>();
                services.Add(new MapServiceItem("Stub", server.URL, true, 1, 1, 5, "(c) stub tiles"));
                Assert.True(this.m_Manager.SetMapServiceOnline(services, "Stub"));
                List<BusyChangedEventArgs> busy = new List<BusyChangedEventArgs>();
                this.m_Viewer.OnBusyChanged += delegate(object sender, BusyChangedEventArgs e) { busy.Add(e); };

                Assert.True(this.m_Viewer.FreeStart());

                // The free start uses the service's lowest level, where the world is exactly 512
                // pixels wide, so tile (0, 0) starts at pixel 0 and tile (1, 1) at 256.
                Assert.Equal(1, this.m_Viewer.ZoomValue);
                Assert.Equal("(c) stub tiles", this.m_Viewer.CopyrightInformation);
                using (Bitmap shot = this.ShowAndSnapshot())
                using (Bitmap tile00 = new Bitmap(new MemoryStream(TileServer.RenderTile(1, 0, 0))))
                using (Bitmap tile11 = new Bitmap(new MemoryStream(TileServer.RenderTile(1, 1, 1))))
                {
                    // The snapshot is compared with the stub's own rendering at the same offset
                    // within each tile: 20 in tile (0, 0), and 276 - 256 = 20 in tile (1, 1).
                    TestHelpers.AssertColor(tile00.GetPixel(20, 20), shot.GetPixel(20, 20));
                    TestHelpers.AssertColor(tile11.GetPixel(20, 20), shot.GetPixel(276, 276));
                }
                // One load raises exactly one busy event and then one ready event.
                Assert.Equal(new[] { "busy", "ready" }, busy.ConvertAll(e => e.ToString()).ToArray());
            }
        }

        [Fact]
        public void ServicesOfOneNameShareTheLoadByTilesPerServer()
        {
            List<MapServiceItem> services = new List<MapServiceItem>();
            services.Add(new MapServiceItem("Shared", "http://127.0.0.1:1/a", true, 2, 0, 18, String.Empty));
            services.Add(new MapServiceItem("Other", "http://127.0.0.1:1/x", true, 1, 0, 18, String.Empty));
            services.Add(new MapServiceItem("Shared", "http://127.0.0.1:1/b", true, 1, 0, 18, String.Empty));
            Assert.True(this.m_Manager.SetMapServiceOnline(services, "Shared"));

            string[] used = new string[6];
            for (int i = 0; i < used.Length; i++)
            {
                used[i] = this.m_Manager.TilesBasePath.Substring(19);
            }

            // Over six reads, server a with 2 is picked four times and b with 1 twice, in exactly
            // this order.
            Assert.Equal(new[] { "a", "b", "a", "a", "b", "a" }, used);
        }

        [Fact]
        public void PanZoomAndCentreMoveTheView()
        {
            this.SetOffline();
            List<string> changes = new List<string>();
            this.m_Viewer.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) { changes.Add(e.PropertyName); };
            Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(1000, 2000), 1));
            // At level 1 the world's circumference covers 512 pixels, in X as well as in Y.
            double mpp = Tools.rdEarthCircumference / 512;
            Assert.Equal(mpp, this.m_Viewer.MetersPerXPixel, 6);
            Assert.Equal(mpp, this.m_Viewer.MetersPerYPixel, 6);

            Assert.True(this.m_Viewer.PanViewPixels(10, 20));
            // Panning 10 pixels right and 20 down moves X up by 10 pixels' worth and Y down by 20,
            // as Mercator Y grows north.
            Assert.Equal(1000 + 10 * mpp, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(2000 - 20 * mpp, this.m_Viewer.CenterCoordinate.Y, 3);
            Assert.True(this.m_Viewer.PanViewSteps(-1, 0));
            // One step is 256 pixels: 10 - 256 = -246 pixels from the start.
            Assert.Equal(1000 - 246 * mpp, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Contains("CenterCoordinate", changes);

            // Zoom is clamped to the levels of the cache, 1 and 2.
            Assert.True(this.m_Viewer.ZoomInOut(5));
            Assert.Equal(2, this.m_Viewer.ZoomValue);
            Assert.False(this.m_Viewer.ZoomInOut(1));
            Assert.True(this.m_Viewer.ZoomInOut(-1));
            Assert.Equal(1, this.m_Viewer.ZoomValue);
            Assert.Contains("ZoomValue", changes);

            // The centre stays inside the tile world.
            this.m_Viewer.SetCenterCoordinate(new PointD(3 * Half, -3 * Half));
            // X is clamped to the east edge Half, and Y to MinMercatorY rather than to -Half.
            Assert.Equal(Half, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(Tools.MinMercatorY, this.m_Viewer.CenterCoordinate.Y, 3);

            // A manager with levels 2..4 brings the view into its range: level-2 tiles are asked for.
            using (TileServer server = new TileServer(TestHelpers.FreePort()))
            {
                // A UI context is set again before this second manager is built, as it is in the
                // constructor before the first.
                TestHelpers.UseUIContext();
                MapTileManagerBase manager = new MapTileManagerBase();
                List<MapServiceItem> services = new List<MapServiceItem>();
                services.Add(new MapServiceItem("Stub", server.URL, true, 1, 2, 4, String.Empty));
                Assert.True(manager.SetMapServiceOnline(services, "Stub"));
                this.m_Viewer.MapTileManager = manager;
                Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(0, 0)));
                // The view was left at level 1, below this service's lowest level of 2, so it
                // moves up to 2.
                Assert.Equal(2, this.m_Viewer.ZoomValue);
                using (Bitmap shot = this.ShowAndSnapshot())
                using (Bitmap tile = new Bitmap(new MemoryStream(TileServer.RenderTile(2, 1, 1))))
                {
                    // At level 2 the world's centre lies on the corner of tile (2, 2), so pixel 20
                    // is 236 pixels up and left of it, at offset 20 inside tile (1, 1).
                    TestHelpers.AssertColor(tile.GetPixel(20, 20), shot.GetPixel(20, 20));
                }
                // Stopping this manager before the server closes keeps it from asking a closed
                // port for tiles.
                manager.QuitDoWork();
            }
        }

        [Fact]
        public void MinimumSizeAndBoundingBoxPickTheHighestLevelThatShowsThem()
        {
            this.SetOffline();
            // 512 pixels show the whole world at level 1 and half of it at level 2.
            Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), Half, Half));
            Assert.Equal(2, this.m_Viewer.ZoomValue);
            Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), Half * 1.5, 10));
            Assert.Equal(1, this.m_Viewer.ZoomValue);
            Assert.True(this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), Half * 3, 10));
            Assert.Equal(1, this.m_Viewer.ZoomValue);

            // The box runs from longitude 0 to 90 and from latitude 60 down to 0; converted to
            // Mercator it fits the level-2 view, which is centred on its Mercator centre.
            RectD box = Tools.GeoToMerc(new RectD(new PointD(0, 60), new SizeD { Width = 90, Height = -60 }));
            this.m_Viewer.BoundingBox = box;
            Assert.Equal(2, this.m_Viewer.ZoomValue);
            Assert.Equal(Tools.GetMercCenterCoordinate(box).X, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(Tools.GetMercCenterCoordinate(box).Y, this.m_Viewer.CenterCoordinate.Y, 3);
        }

        [Fact]
        public void MouseDragPansOnlyWhenPanningIsEnabled()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 2);
            this.m_Viewer.MouseFunction = eMouseFunctions.pan;
            this.m_Viewer.Press(100, 100);
            this.m_Viewer.Drag(150, 130);
            this.m_Viewer.Release(150, 130);
            // Pan mode alone does not move the map while MousePanningEnabled is false.
            Assert.Equal(0, this.m_Viewer.CenterCoordinate.X);

            this.m_Viewer.MousePanningEnabled = true;
            this.m_Viewer.Press(100, 100);
            this.m_Viewer.Drag(120, 110);
            this.m_Viewer.Drag(150, 130);
            this.m_Viewer.Release(150, 130);

            // The map follows the pointer: 50 pixels right and 30 down moves the view west and north.
            double mpp = this.m_Viewer.MetersPerXPixel;
            // The move depends only on press and release, 50 right and 30 down overall; the
            // intermediate drag to (120, 110) adds nothing.
            Assert.Equal(-50 * mpp, this.m_Viewer.CenterCoordinate.X, 3);
            Assert.Equal(30 * mpp, this.m_Viewer.CenterCoordinate.Y, 3);
        }

        [Fact]
        public void WheelZoomsOnlyWhenMouseZoomIsEnabled()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 1);
            // The wheel is ignored until MouseZoomEnabled is set; then +120 zooms in one level and
            // -120 zooms out one.
            this.m_Viewer.Wheel(120);
            Assert.Equal(1, this.m_Viewer.ZoomValue);
            this.m_Viewer.MouseZoomEnabled = true;
            this.m_Viewer.Wheel(120);
            Assert.Equal(2, this.m_Viewer.ZoomValue);
            this.m_Viewer.Wheel(-120);
            Assert.Equal(1, this.m_Viewer.ZoomValue);
        }

        [Fact]
        public void SelectDragSetsTheSelectionAsAnArea()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 2);
            this.m_Viewer.MouseFunction = eMouseFunctions.select;
            this.m_Viewer.Press(300, 200);
            this.m_Viewer.Drag(350, 250);
            // With selection disabled, a drag leaves the selection empty.
            Assert.True(this.m_Viewer.Selection.IsEmpty);

            this.m_Viewer.MouseSelectionEnabled = true;
            this.m_Viewer.PreSelectionColor = Color.Lime;
            this.m_Viewer.Press(300, 200);
            this.m_Viewer.Drag(200, 300);
            using (Bitmap shot = TestHelpers.Snapshot(this.m_Viewer))
            {
                // While dragging, the outline from (300, 200) to (200, 300) is drawn in the
                // pre-selection colour, and (250, 200) lies on its top edge.
                TestHelpers.AssertColor(Color.Lime, shot.GetPixel(250, 200));
            }
            // The release at (100, 300) makes the final corners (100, 200) and (300, 300),
            // whatever the direction of the drag.
            this.m_Viewer.Release(100, 300);

            PointD northWest, southEast;
            this.m_Viewer.GetPixelPointInMercator(new Point(100, 200), out northWest);
            this.m_Viewer.GetPixelPointInMercator(new Point(300, 300), out southEast);
            RectD selection = this.m_Viewer.Selection;
            Assert.Equal(northWest.X, selection.Left, 3);
            Assert.Equal(northWest.Y, selection.Top, 3);
            Assert.Equal(southEast.X, selection.Right, 3);
            Assert.Equal(southEast.Y, selection.Bottom, 3);
            // The selection is stored north-up, with Top above Bottom in Mercator terms, unlike
            // RectD.Normalize, which makes Top <= Bottom.
            Assert.True(selection.Top > selection.Bottom);

            this.m_Viewer.SelectionColor = Color.Blue;
            using (Bitmap shot = TestHelpers.Snapshot(this.m_Viewer))
            {
                // (200, 200) lies on the top edge of the selection and shows the new selection
                // colour at once; the same pixel loses it when the selection is hidden.
                TestHelpers.AssertColor(Color.Blue, shot.GetPixel(200, 200));
                this.m_Viewer.SelectionVisible = false;
                using (Bitmap hidden = TestHelpers.Snapshot(this.m_Viewer))
                {
                    Assert.NotEqual(Color.Blue.ToArgb(), hidden.GetPixel(200, 200).ToArgb());
                }
            }

            this.m_Viewer.ClearSelection();
            Assert.True(this.m_Viewer.Selection.IsEmpty);
        }

        [Fact]
        public void PixelReadOutsMatchTheTilePlaces()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 1);

            PointD corner;
            Assert.True(this.m_Viewer.GetPixelPointInMercator(new Point(0, 0), out corner));
            Assert.Equal(-Half, corner.X, 3);
            // At level 1 with the view centred on (0, 0), pixel (0, 0) is the world's north-west
            // corner.
            Assert.Equal(Half, corner.Y, 3);
            PointD cursor;
            Assert.True(this.m_Viewer.CalcCurserCoordinate(new Point(384, 128), out cursor));
            // Pixel 384 is 128 pixels east of the centre, and at Half/256 metres per pixel that is
            // Half/2.
            Assert.Equal(Half / 2, cursor.X, 3);
            // A pixel outside the 512-pixel control gives false.
            Assert.False(this.m_Viewer.CalcCurserCoordinate(new Point(600, 10), out cursor));

            // Half a world off to the east, only the left half of the view holds map.
            this.m_Viewer.SetCenterCoordinate(new PointD(Half, 0));
            Rectangle area;
            Assert.True(this.m_Viewer.GetValidMapArea(out area));
            // With the centre on the east edge, the world ends at pixel 256, so only columns
            // 0..255 hold map.
            Assert.Equal(new Rectangle(0, 0, 256, 512), area);
            Assert.True(this.m_Viewer.ValidatePoint(new Point(255, 10)));
            Assert.False(this.m_Viewer.ValidatePoint(new Point(256, 10)));
            Assert.False(this.m_Viewer.GetPixelPointInMercator(new Point(300, 10), out corner));
            // A point past the map answers false but still gets its coordinate: 300 - 256 = 44
            // pixels east of Half.
            Assert.Equal(Half + 44 * this.m_Viewer.MetersPerXPixel, corner.X, 3);
        }

        [Fact]
        public void SuspendedDrawerAsksForNoTilesUntilResumed()
        {
            this.SetOffline();
            this.m_Viewer.SuspendDrawerUpdate();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 2);
            // While the drawer is suspended, moving the view asks for no tiles, and resuming with
            // true starts the request at once.
            Assert.False(this.m_Viewer.IsBusy);
            this.m_Viewer.ResumeDrawerUpdate(true);
            Assert.True(this.m_Viewer.IsBusy);
            Assert.True(TestHelpers.PumpUntil(() => !this.m_Viewer.IsBusy, 20000));

            // Requery asks for the visible tiles again even though the view has not changed.
            Assert.True(this.m_Viewer.Requery());
            Assert.True(this.m_Viewer.IsBusy);
            using (Bitmap shot = this.ShowAndSnapshot())
            {
                // At level 2 with the view centred on (0, 0), pixel (10, 10) falls in tile (1, 1).
                TestHelpers.AssertColor(TileColor(2, 1, 1), shot.GetPixel(10, 10));
            }
        }

        [Fact]
        public void OverlaysDrawGridAndCopyright()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 2);
            this.m_Viewer.GridVisible = true;
            using (Bitmap shot = this.ShowAndSnapshot())
            {
                // The grid draws the tile border at x 256 in gray; two pixels on, tile (2, 1)
                // shows, as rows 0..255 of the view are row 1.
                TestHelpers.AssertColor(Color.Gray, shot.GetPixel(256, 100));
                TestHelpers.AssertColor(TileColor(2, 2, 1), shot.GetPixel(258, 100));
            }

            // No copyright of the service: the default text is shown bottom right.
            Rectangle copyright = new Rectangle(300, 482, 200, 30);
            Func<Bitmap, int> darkPixels = delegate(Bitmap shot)
            {
                int count = 0;
                for (int x = copyright.Left; x < copyright.Right; x++)
                    for (int y = copyright.Top; y < copyright.Bottom; y++)
                        if (shot.GetPixel(x, y).GetBrightness() < 0.1) count++;
                return count;
            };
            using (Bitmap before = TestHelpers.Snapshot(this.m_Viewer))
            {
                this.m_Viewer.DefaultCopyrightText = "Default copyright";
                using (Bitmap after = TestHelpers.Snapshot(this.m_Viewer))
                {
                    Assert.Equal(0, darkPixels(before));
                    Assert.True(darkPixels(after) > 20);
                }
            }
        }

        [Fact]
        public void SetMapDrawerHandsTheViewToAnotherDrawer()
        {
            this.SetOffline();
            this.m_Viewer.SetCenterCoordinate(new PointD(0, 0), 2);
            this.m_Viewer.GridVisible = true;
            MapDrawerSlippy drawer = new MapDrawerSlippy();

            // The new drawer takes over the manager, the grid setting and the zoom level of the
            // view.
            Assert.True(this.m_Viewer.SetMapDrawer(drawer, true));

            Assert.Same(this.m_Manager, drawer.MapTileManager);
            Assert.True(drawer.GridVisible);
            Assert.Equal(2, drawer.ZoomValue);
            List<string> changes = new List<string>();
            this.m_Viewer.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) { changes.Add(e.PropertyName); };
            drawer.ZoomValue = 1;
            // The viewer then passes on the drawer's property changes, so one zoom change on the
            // drawer gives one ZoomValue event on the viewer.
            Assert.Equal(new[] { "ZoomValue" }, changes.ToArray());
        }
    }

    public class MapToolsTests
    {
        private const double Half = Tools.m_rd1_2_EarthCircum;

        /// <summary>
        /// The whole world as a north-up rectangle: Top Half above Bottom -Half.
        /// </summary>
        private static RectD World()
        {
            RectD world = new RectD();
            world.Left = -Half;
            world.Top = Half;
            world.Right = Half;
            world.Bottom = -Half;
            return world;
        }

        [Fact]
        public void TilePlanningCoversAnAreaOverZoomLevels()
        {
            TestHelpers.UseUIContext();
            // Level 3 has 2^3 = 8 tiles per axis, and the count for levels 0..2 adds up every
            // level, while an empty area has none.
            Assert.Equal(8, MapTileManagerBase.CalcMaxTile(3));
            Assert.Equal(1 + 4 + 16, MapTileManagerBase.CalcNumberOfTiles(0, 2, World()));
            Assert.Equal(0, MapTileManagerBase.CalcNumberOfTiles(0, 2, RectD.Empty));

            // The north-east quarter of the world at level 2: columns 2..3, rows 0..1.
            RectD quarter = World();
            quarter.Left = 1;
            quarter.Bottom = 1;
            int startX = 0, startY = 0, stopX = 0, stopY = 0;
            // The start and stop indexes are inclusive: with Left and Bottom just past 0, level 2
            // covers columns 2..3 and rows 0..1.
            Assert.True(MapTileManagerBase.CalcStartTileIndexXY(2, quarter, ref startX, ref startY, ref stopX, ref stopY));
            Assert.Equal(new[] { 2, 0, 3, 1 }, new[] { startX, startY, stopX, stopY });
            Assert.Equal(4, MapTileManagerBase.CalcNumberOfTiles(2, 2, quarter));

            string sep = Path.DirectorySeparatorChar.ToString();
            List<string> paths = new MapTileManagerBase().GetTilePaths(2, quarter);
            Assert.Equal(4, paths.Count);
            // Paths are relative, as separator, level, separator, column, separator, row.png, and
            // the first one is level 2, column 2, row 0.
            Assert.Equal(sep + "2" + sep + "2" + sep + "0.png", paths[0]);

            List<string> visited = new List<string>();
            // ForeachTilePath visits the same paths in the same order as GetTilePaths.
            Assert.True(MapTileManagerBase.ForeachTilePath(2, quarter, delegate(string path, object parameter) { visited.Add(path); return true; }, null));
            Assert.Equal(paths, visited);
            visited.Clear();
            // A callback that answers false stops the walk and makes the call answer false; here
            // that happens once the second path is visited.
            Assert.False(MapTileManagerBase.ForeachTilePath(2, quarter, delegate(string path, object parameter) { visited.Add(path); return visited.Count < 2; }, null));
            Assert.Equal(2, visited.Count);
        }

        [Fact]
        public void MercatorConversionsGoBothWays()
        {
            PointD merc = Tools.GeoToMerc(new PointD(13.4, 52.5));
            // The conversion is checked to five decimals each way, and the point returns to the
            // same longitude and latitude.
            Assert.Equal(1491681.176630, merc.X, 5);
            Assert.Equal(6891041.723892, merc.Y, 5);
            PointD geo = Tools.MercToGeo(merc);
            Assert.Equal(13.4, geo.X, 5);
            Assert.Equal(52.5, geo.Y, 5);

            RectD mercRect = World();
            mercRect.Left = -Half / 2;
            mercRect.Right = Half;
            RectD geoRect = Tools.MercToGeo(mercRect);
            // X -Half/2 is longitude -90, and Top Half, past the highest Mercator Y, comes out as
            // MaxLatitude.
            Assert.Equal(-90, geoRect.Left, 5);
            Assert.Equal(Tools.MaxLatitude, geoRect.Top, 5);
            Assert.Equal(Half, Tools.GeoToMerc(geoRect).Right, 0);

            // Latitude 89 lies beyond the limit and converts to MaxMercatorY, just as Y 2 Half
            // converts back to MaxLatitude.
            Assert.Equal(Tools.MaxMercatorY, Tools.GeoLatToMercY(89), 3);
            Assert.Equal(Tools.MaxLatitude, Tools.MercYToGeoLat(Half * 2), 6);

            double latitude = -88;
            // With false the check only reports that -88 is out of range; with true it also clamps
            // it to MinLatitude.
            Assert.False(Tools.CheckGeoLat(ref latitude, false));
            Assert.Equal(-88, latitude);
            Assert.False(Tools.CheckGeoLat(ref latitude, true));
            Assert.Equal(Tools.MinLatitude, latitude);
            double y = Half * 1.1;
            Assert.False(Tools.CheckMercatorY(ref y, true));
            Assert.Equal(Tools.MaxMercatorY, y);

            // Longitudes are wrapped into (-180, 180]: 190 becomes -170, and -180 becomes 180.
            double longitude = 190;
            Tools.AdjustLongitude(ref longitude);
            Assert.Equal(-170, longitude, 6);
            longitude = -180;
            Tools.AdjustLongitude(ref longitude);
            Assert.Equal(180, longitude);

            PointD centre = Tools.GetMercCenterCoordinate(World());
            Assert.Equal(0, centre.X);
            Assert.Equal(0, centre.Y);
        }

        [Fact]
        public void CopyrightFileHoldsTheServiceCopyrightOnTwoLinesOrTheDefault()
        {
            string folder = Path.Combine(TestHelpers.NewTempFolder(), "new");
            MapServiceItem service = new MapServiceItem("S", "u", true, 1, 0, 18, "(c) Map data\\nline two\\nline three");
            Assert.True(service.GenerateCopyrightFile(folder, "default"));
            // The literal \n sequences stay text: the first one is kept, and the third line is
            // joined to the second with a space, giving two lines.
            Assert.Equal("(c) Map data\\nline two line three", File.ReadAllText(Path.Combine(folder, "Copyright.txt")));

            Assert.True(new MapServiceItem().GenerateCopyrightFile(new DirectoryInfo(folder), "default"));
            Assert.Equal("default", File.ReadAllText(Path.Combine(folder, "Copyright.txt")));
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }

    public class MapTileServiceTests
    {
        [Fact]
        public void GetTilesFetchesABatchWithPlaceholdersForFailures()
        {
            using (TileServer server = new TileServer(TestHelpers.FreePort()))
            {
                List<MapTile> request = new List<MapTile>();
                request.Add(new MapTile(2, new Point(3, 1)));
                // X 4 lies outside 0..3 at level 2, so the stub answers 404 for this tile.
                request.Add(new MapTile(2, new Point(4, 0)));

                List<MapTile> tiles = new MapTileServiceSlippy().GetTiles(request, server.URL, null);

                // Each requested tile gets one result in request order, and a failed one keeps its
                // index and gets a dark gray placeholder.
                Assert.Equal(2, tiles.Count);
                using (Bitmap expected = new Bitmap(new MemoryStream(TileServer.RenderTile(2, 3, 1))))
                {
                    TestHelpers.AssertColor(expected.GetPixel(30, 30), tiles[0].Data.GetPixel(30, 30));
                }
                Assert.Equal(new Point(4, 0), tiles[1].TileIndex);
                TestHelpers.AssertColor(Color.DarkGray, tiles[1].Data.GetPixel(30, 30));
            }
        }

        [Fact]
        public void GetTileImageTriesThreeTimes()
        {
            int port = TestHelpers.FreePort();
            int requests = 0;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread serve = new Thread(delegate()
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    // The first two answers fail, the third one is the tile.
                    if (++requests < 3)
                    {
                        // 503 makes the first two answers fail.
                        context.Response.StatusCode = 503;
                    }
                    else
                    {
                        byte[] png = TileServer.RenderTile(1, 1, 0);
                        context.Response.OutputStream.Write(png, 0, png.Length);
                    }
                    context.Response.Close();
                }
            });
            serve.IsBackground = true;
            serve.Start();

            Bitmap tile = new MapTileServiceSlippy().GetTileImage(new MapTile(1, new Point(1, 0)), "http://127.0.0.1:" + port, null);

            listener.Close();
            // Exactly three requests are made, and the third one's 256-pixel tile is returned.
            Assert.Equal(3, requests);
            Assert.NotNull(tile);
            Assert.Equal(256, tile.Width);
        }
    }
}
