/*
 * Short example of a program that uses the framework: a form with a MapViewerControl whose
 * MapTileManagerBase is set online to the tile server named by the first argument (the tile
 * server stand-in at http://127.0.0.1:8080 when none is given), or offline when that argument is a
 * folder of tiles (base/name/z/x/y.png). Drag to pan or select, wheel to zoom; the status line
 * shows the pointer in degrees and the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Jalvanor.JalvaNor.Framework.DataTypes;
using Jalvanor.JalvaNor.Framework.Maps;

namespace Jalvanor.JalvaNor.Framework.Example
{
    public class MapViewerExample : Form
    {
        private MapViewerControl m_MapViewer = new MapViewerControl();
        private ComboBox m_MouseFunction = new ComboBox();
        private Label m_Status = new Label();

        public MapViewerExample(string Source)
        {
            this.Text = "JalvaNor map viewer example";
            this.ClientSize = new Size(800, 600);

            this.m_MouseFunction.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_MouseFunction.Items.AddRange(new object[] { eMouseFunctions.pan, eMouseFunctions.select });
            this.m_MouseFunction.SelectedIndex = 0;
            this.m_MouseFunction.Dock = DockStyle.Top;
            this.m_MouseFunction.SelectedIndexChanged += delegate { this.m_MapViewer.MouseFunction = (eMouseFunctions)this.m_MouseFunction.SelectedItem; };

            this.m_Status.Dock = DockStyle.Bottom;
            this.m_MapViewer.Dock = DockStyle.Fill;
            this.m_MapViewer.MousePanningEnabled = true;
            this.m_MapViewer.MouseSelectionEnabled = true;
            this.m_MapViewer.MouseZoomEnabled = true;
            this.m_MapViewer.DefaultCopyrightText = "Tiles: " + Source;
            this.m_MapViewer.MouseMove += delegate(object sender, MouseEventArgs e) { this.ShowStatus(e.Location); };
            this.m_MapViewer.PropertyChanged += delegate { this.ShowStatus(this.m_MapViewer.PointToClient(Control.MousePosition)); };

            this.Controls.Add(this.m_MapViewer);
            this.Controls.Add(this.m_MouseFunction);
            this.Controls.Add(this.m_Status);

            // The tile manager needs the SynchronizationContext that the form's creation installed.
            MapTileManagerBase tileManager = new MapTileManagerBase();
            List<MapServiceItem> services = new List<MapServiceItem>();
            if (Directory.Exists(Source))
            {
                DirectoryInfo cache = new DirectoryInfo(Source);
                services.Add(new MapServiceItem(cache.Name, String.Empty, true, 1, 0, 18, String.Empty));
                tileManager.SetMapServiceOffline(cache.Parent.FullName, services, cache.Name);
            }
            else
            {
                services.Add(new MapServiceItem("Tiles", Source, true, 1, 0, 18, String.Empty));
                tileManager.SetMapServiceOnline(services, "Tiles");
            }

            this.m_MapViewer.MapTileManager = tileManager;
            this.Load += delegate { this.m_MapViewer.FreeStart(); };
        }

        private void ShowStatus(Point Pointer)
        {
            PointD pointer;
            string position = this.m_MapViewer.CalcCurserCoordinate(Pointer, out pointer)
                ? String.Format("{0:F5}, {1:F5}", Tools.MercToGeo(pointer).Y, Tools.MercToGeo(pointer).X) : "-";
            RectD selection = Tools.MercToGeo(this.m_MapViewer.Selection);
            this.m_Status.Text = String.Format("Pointer: {0}   Zoom: {1}   Selection: {2}", position, this.m_MapViewer.ZoomValue,
                this.m_MapViewer.Selection.IsEmpty ? "none" : String.Format("N {0:F5} W {1:F5} S {2:F5} E {3:F5}", selection.Top, selection.Left, selection.Bottom, selection.Right));
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MapViewerExample((args.Length > 0) ? args[0] : "http://127.0.0.1:8080"));
        }
    }
}
