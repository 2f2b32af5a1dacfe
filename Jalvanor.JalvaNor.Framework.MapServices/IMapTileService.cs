/*
 * Contract for sources that fill a batch of map tiles, or a single tile, with images from a
 * server.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Jalvanor.JalvaNor.Framework.MapServices {
  public interface IMapTileService {    
    List<MapTile> GetTiles(List<MapTile> MapTiles, string ServerURL, object Parameters);
    Bitmap GetTileImage(MapTile Tile2Load, string ServerURL, object Parameters);
  }

}
