/*
 * Holds one MapTileManagerBase, created in the constructor and replaceable through the property,
 * plus static path and URL separator strings shared across all instances.
 */
using Jalvanor.JalvaNor.Framework.DataTypes;

namespace Jalvanor.JalvaNor.Framework.Maps
{
    public class MapFileManager
    {
        public MapFileManager()
        {
            m_MapTileManager = new MapTileManagerBase();
        }

        /// <summary>
        /// Public static and not readonly, so any assignment changes the separator for every
        /// caller.
        /// </summary>
        public static string PathSep = "\\";
        public static string UrlSep = "/";

        private MapTileManagerBase m_MapTileManager;
        public MapTileManagerBase MapTileManager
        {
            get { return m_MapTileManager; }
            set { m_MapTileManager = value; }
        }


    }
}
