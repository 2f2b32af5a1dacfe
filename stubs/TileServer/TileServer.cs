/*
 * Stand-in for a slippy tile server, which cannot be had here. It listens on 127.0.0.1 at the
 * given port and answers GET /z/x/y.png with a 256x256 PNG that it renders from the request
 * itself: a fill colour that tells neighbouring tiles apart and the text z/x/y. Indexes outside
 * 0 .. 2^z-1 and any other path get 404.
 * Start: mono TileServer.exe [port] (default 8080).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace Jalvanor.JalvaNor.Framework.Stubs
{
    public class TileServer : IDisposable
    {
        private static readonly Regex m_TilePath = new Regex(@"^/(\d{1,2})/(\d+)/(\d+)\.png$");
        private static readonly Color[] m_Fills =
        {
            Color.LightSteelBlue, Color.Khaki, Color.PaleGreen, Color.LightSalmon,
            Color.Plum, Color.PaleTurquoise, Color.Wheat, Color.LightPink
        };

        private HttpListener m_Listener = new HttpListener();
        private Thread m_Thread;
        private string m_URL;

        public TileServer(int Port)
        {
            this.m_URL = "http://127.0.0.1:" + Port.ToString();
            this.m_Listener.Prefixes.Add(this.m_URL + "/");
            this.m_Listener.Start();
            this.m_Thread = new Thread(this.Serve);
            this.m_Thread.IsBackground = true;
            this.m_Thread.Start();
        }

        public string URL
        {
            get { return this.m_URL; }
        }

        public static void Main(string[] args)
        {
            int port = (args.Length > 0) ? int.Parse(args[0]) : 8080;
            using (TileServer server = new TileServer(port))
            {
                Console.WriteLine("Tile server stand-in at " + server.URL + "/z/x/y.png");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static byte[] RenderTile(int Zoom, int X, int Y)
        {
            using (Bitmap tile = new Bitmap(256, 256))
            using (Graphics g = Graphics.FromImage(tile))
            using (Font font = new Font(FontFamily.GenericSansSerif, 20f))
            using (MemoryStream png = new MemoryStream())
            {
                // Unlike a real tile server, which sends map imagery, this stub picks the fill
                // from the tile indexes alone. (X + 2Y) % 4 gives four colours across each 2x2
                // block of tiles, and odd zooms take the second four. For example, tile 3/5/2 gets
                // (5 + 4) % 4 + 4 * 1 = 5, which is PaleTurquoise.
                using (SolidBrush fill = new SolidBrush(m_Fills[(X + 2 * Y) % 4 + 4 * (Zoom % 2)]))
                {
                    g.FillRectangle(fill, 0, 0, 256, 256);
                }

                g.DrawRectangle(Pens.DimGray, 0, 0, 255, 255);
                StringFormat centered = new StringFormat();
                centered.Alignment = StringAlignment.Center;
                centered.LineAlignment = StringAlignment.Center;
                g.DrawString(Zoom + "/" + X + "/" + Y, font, Brushes.Black, new RectangleF(0, 0, 256, 256), centered);

                tile.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        public void Dispose()
        {
            this.m_Listener.Close();
        }

        private void Serve()
        {
            while (this.m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
            }
        }

        private static void Answer(HttpListenerContext Context)
        {
            try
            {
                Match match = m_TilePath.Match(Context.Request.Url.AbsolutePath);
                long x, y;
                int zoom = match.Success ? int.Parse(match.Groups[1].Value) : -1;
                if (zoom < 0 || zoom > 30 || !long.TryParse(match.Groups[2].Value, out x) || !long.TryParse(match.Groups[3].Value, out y)
                    || x >= (1L << zoom) || y >= (1L << zoom))
                {
                    Context.Response.StatusCode = 404;
                }
                else
                {
                    byte[] png = RenderTile(zoom, (int)x, (int)y);
                    Context.Response.ContentType = "image/png";
                    Context.Response.ContentLength64 = png.Length;
                    Context.Response.OutputStream.Write(png, 0, png.Length);
                }
            }
            catch (Exception)
            {
                Context.Response.StatusCode = 500;
            }
            finally
            {
                Context.Response.Close();
            }
        }
    }
}
