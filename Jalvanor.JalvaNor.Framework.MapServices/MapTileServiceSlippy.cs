/*
 * Fetches slippy-map tile images over HTTP, building each address as server/zoom/x/y.png. GetTiles
 * copies each input tile and attaches its downloaded image, drawing a gray placeholder labelled
 * with the zoom and indices when the download fails. GetTileImage tries a single tile up to three
 * times. Both go through DownloadImage, which applies one shared cache policy and turns any error
 * into null; the Parameters argument is not read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.IO;
using System.Xml.XPath;
using System.Threading;
using System.Net.Cache;

namespace Jalvanor.JalvaNor.Framework.MapServices {
  public class MapTileServiceSlippy : IMapTileService {

    private WebProxy m_WebProxy;
    private string UrlSep = "/";
    /// <summary>
    /// Shared by every request: a cached copy is served when one is present, otherwise the server
    /// is asked.
    /// </summary>
    private HttpRequestCachePolicy m_CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.CacheIfAvailable);

    public MapTileServiceSlippy() {
    }

    /// <summary>
    /// Returns new tile objects in input order and leaves the inputs untouched; an empty list gives
    /// an empty list.
    /// </summary>
    public List<MapTile> GetTiles(List<MapTile> MapTiles, string ServerURL, object Parameters) {

      List<MapTile> xMapTiles = new List<MapTile>();
      string xRequestBuilder = string.Empty;
     
      Font FontSmall = new Font("Arial", 8F);

      foreach (MapTile vMapTile in MapTiles) {
        
        MapTile xMapTile = new MapTile(vMapTile);

        // For a ServerURL of S, zoom 3 and index (4, 5), this gives S/3/4/5.png.
        xRequestBuilder = ServerURL + UrlSep + vMapTile.Zoom.ToString() + UrlSep + vMapTile.TileIndex.X.ToString() + UrlSep + vMapTile.TileIndex.Y.ToString() + ".png";
        xMapTile.Data = (Bitmap)DownloadImage(xRequestBuilder);

        if (xMapTile.Data == null) {

          // The placeholder is always 256 by 256, whatever the tile's TileSize, with the three
          // labels stacked at heights 64, 128 and 192.
          xMapTile.Data = new Bitmap(256, 256);
          Graphics graphics = Graphics.FromImage(xMapTile.Data);

          // draw an area so see the error tiles.
          graphics.FillRectangle(Brushes.DarkGray, 0, 0, 256, 256);
          graphics.DrawString("ZI:" + vMapTile.Zoom.ToString(), FontSmall, Brushes.Black, 2, 64);
          graphics.DrawString("XI: " + vMapTile.TileIndex.X.ToString(), FontSmall, Brushes.Black, 2, 128);
          graphics.DrawString("YI: " + vMapTile.TileIndex.Y.ToString(), FontSmall, Brushes.Black, 2, 192);
          graphics.Dispose();
         
        }

        xMapTiles.Add(xMapTile);

      }
      FontSmall.Dispose();
      
      return xMapTiles;
    }

    public Bitmap GetTileImage(MapTile Tile2Load, string ServerURL, object Parameters) {

      Bitmap xTileImage = null;

      string xRequestBuilder = ServerURL + UrlSep + Tile2Load.Zoom.ToString() + UrlSep + Tile2Load.TileIndex.X.ToString() + UrlSep + Tile2Load.TileIndex.Y.ToString() + ".png";

      // We will attempt to load this image three times before returning
      // a null and signaling as such.
      for (int i = 0; i < 3; ++i) {
        // The sleep also follows the third failure, so a tile that never loads returns null after
        // about 15 seconds of waiting on top of the request time.
        xTileImage = (Bitmap)DownloadImage(xRequestBuilder);
        if (xTileImage != null) break;
        Thread.Sleep(5000);
      }

      return xTileImage;
    }

    private System.Drawing.Image DownloadImage(string Address) {

      Image xImage = null;

      HttpWebRequest xRequest = null;
      try {
        
        // Creates a request for the WebRequest object.
        xRequest = (HttpWebRequest)WebRequest.Create(Address);
        xRequest.CachePolicy = m_CachePolicy;
        xRequest.UserAgent = "NMT";
        // Timeout is in milliseconds, so each attempt may wait up to 100 seconds.
        xRequest.Timeout = 100000;
        if (m_WebProxy != null) {
          xRequest.Proxy = m_WebProxy;
        }

        // Get the response to the HttpWebRequest.
        using (WebResponse xResponse = xRequest.GetResponse()) {
          // Let's read the response now.
          using (Stream xDataStream = xResponse.GetResponseStream()) {
            // The image reads its stream for its whole life: it gets a copy in memory.
            MemoryStream xMemoryStream = new MemoryStream();
            xDataStream.CopyTo(xMemoryStream);
            xImage = Image.FromStream(xMemoryStream);
          }
        }
      }
      catch (Exception) {
        // Network errors and undecodable image data both end here, so callers only ever see null.
        xImage = null;
      }
      finally {
        xRequest = null;
      }

      return xImage;
    }

  }

}
