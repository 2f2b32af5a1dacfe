/*
 * Holds one map tile: its zoom level, grid index, pixel size (256 by 256 unless set), validity
 * flag and image.
 */
using System.Drawing;

namespace Jalvanor.JalvaNor.Framework.MapServices {
  public class MapTile {
    private bool m_Valid;
    private int m_ZoomValue;
    private Point m_TileIndex;
    private Size m_TileSize = new Size(256, 256);
    private Bitmap m_Data;

    public MapTile() {
    }

    public MapTile(int ZoomValue, Point TileIndex) {
      m_ZoomValue = ZoomValue;
      m_TileIndex = TileIndex;
    }

    /// <summary>
    /// Copies the value fields and, when the source has an image, builds a new Bitmap from it, so
    /// the copy and the source do not share one bitmap object.
    /// </summary>
    public MapTile(MapTile Tile2Copy) {
      m_Valid = Tile2Copy.Valid;
      m_ZoomValue = Tile2Copy.Zoom;
      m_TileIndex = Point.Empty;
      m_TileIndex.X = Tile2Copy.TileIndex.X;
      m_TileIndex.Y = Tile2Copy.TileIndex.Y;
      m_TileSize = Tile2Copy.TileSize;

      // This is a hack for a know threading issue. The bitmap
      // is not clonned on the same thread causing gdi+
      // overhead.

      if (Tile2Copy.m_Data != null) {
        m_Data = new Bitmap(Tile2Copy.Data);
      }

    }

    public bool Valid {
      get { return m_Valid; }
      set { m_Valid = value; }
    }

    /// <summary>
    /// Zoom and TileIndex have no setters and are fixed at construction; the parameterless
    /// constructor leaves them at 0 and (0, 0).
    /// </summary>
    public int Zoom {
      get { return m_ZoomValue; }
    }

    public Point TileIndex {
      get { return m_TileIndex; }
    }

    public Size TileSize {
      get { return m_TileSize; }
      set { m_TileSize = value; }
    }

    public Bitmap Data {
      get { return m_Data; }
      set { m_Data = value; }
    }

  }

}
