using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.IO;

using Jalvanor.JalvaNor.Framework.MapServices;
using Jalvanor.JalvaNor.Framework.DataTypes;

 
namespace Jalvanor.JalvaNor.Framework.Maps
{
    /// <summary>
    /// Grundklasse für den MapTileManager
    /// </summary>
    public class MapTileManagerBase
    {
        protected volatile bool m_IsOnlineMode = true;
        public static Size TileSize = new Size(256, 256);
        
        volatile bool m_QuitDoWork = false;
        string m_PathSep = Path.DirectorySeparatorChar.ToString();     //Path separator als Unterverzeichnisindikator für Dateiindex
        string m_UrlSep = "/";                                          //Url separator als Unterverzeichnisindikator für Dateiindex

        List<MapServiceItem> m_MapServices = new List<MapServiceItem>();   //Funktion des Kartenservers
        MapServiceItem m_MapService = null;                                //Aktuell zu untersuchender Kartendienst. Dieser wird von m_MapServices gewählt.

        IMapTileService m_MapTileService = new MapTileServiceSlippy();     //Aktueller online Abruf- oder Offline Zugriffsmodus
        int m_TilesCounter = 0;                                            //wird für die Selektion der jeweiligen Quelle bei mehreren Diensten benutzt
        int m_MapServiceIndex = 0;                                         //wird für die Selektion der jeweiligen Quelle bei mehreren Diensten benutzt
        string m_TilesBasePath = string.Empty;                             //Calculated in TilesBasePath-Property

        Thread m_WorkerThread;                                             //Method "DoWork" to be called in new m_WorkerThread
        SynchronizationContext m_Context;                                  //Context of Thread
        bool m_CancelCurrentQueries = false;                               //Flag for cancel current queries
        
        Dictionary<int, ReceiveTiles> m_ClientResponseMethods = new Dictionary<int, ReceiveTiles>();   //Abfragen von Clients
        List<TileQueryContainer> m_Queries = new List<TileQueryContainer>();                          //Anfragen ab Clients
        int m_ClientCounter = 0;                                                                      //Für Eindeutige Identifikation von Clients
        object m_SyncLock = new object();                                                             //Für Thread-Zugriffe

        AsyncOperation m_AsyncOp;                                                          //für Async-Rückmeldungen

        int m_MinZoomValue = 0;
        int m_MaxZoomValue = 0;
        
        public delegate void ReceiveTiles(List<MapTile> MapTiles);                          //Response-Schnittstelle für Kachelrückmeldungen, asynchron
        public delegate bool TilePathAction(string path, object parameter);

        public MapTileManagerBase()
        {
            m_AsyncOp = AsyncOperationManager.CreateOperation(null);                        //für Async-Rückmeldungen
            m_Context = SynchronizationContext.Current;                                     //Context of Thread

            m_WorkerThread = new Thread(new ThreadStart(DoWork));                           //Thread, allocated with methodname
            m_WorkerThread.Name = "MapTileManagerWorkerThread";                             //Thread-Name
            m_WorkerThread.IsBackground = true;
            m_WorkerThread.Start();                                                         //Thread start
        }   //Constructor

        public string PathSep
        {
            get { return m_PathSep; }
        }
        
        public string UrlSep
        {
            get { return m_UrlSep; }
        }

        public bool IsOnlineMode
        {
            get { return m_IsOnlineMode; }
        }

        public MapServiceItem MapService
        {
            get { return m_MapService; }
        }

        [BrowsableAttribute(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string TilesBasePath
        {
            get
            {
                bool bServiceAvaible = !m_IsOnlineMode;

                try
                {
                    if (m_IsOnlineMode) //online mode is set
                    {
                        if (m_MapServices != null && m_MapServices.Count > 0)
                        {
                            //do max (virtually) once the whole MapServices-List
                            for (int j = 0; j < m_MapServices.Count; j++)
                            {

                                m_TilesCounter++;
                                if (m_TilesCounter >= m_MapServices[m_MapServiceIndex].TilesPerServer)
                                {
                                    m_TilesCounter = 0;
                                    m_MapServiceIndex = (m_MapServiceIndex + 1) % m_MapServices.Count;

                                    if (m_MapServices[m_MapServiceIndex].TilesPerServer <= 0)
                                    {
                                        continue;   //skip this service, try the next
                                    }

                                    m_MapService = m_MapServices[m_MapServiceIndex];
                                    SetMapServiceOnlineInternal();
                                    bServiceAvaible = true;
                                }
                                else
                                {
                                    bServiceAvaible = true;
                                }
                                break;

                            }   //for( j)
                        }   //if
                    }   //if
                }
                catch(Exception)
                {
                }
                if (bServiceAvaible == false)
                {
                    m_TilesBasePath = string.Empty;
                }
                return m_TilesBasePath;
            }
        }   //TilesBasePath-Property

        [BrowsableAttribute(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public int MinZoomValue
        {
            get { return m_MinZoomValue; }
        }   //MinZoomValue-Property

        [BrowsableAttribute(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public int MaxZoomValue
        {
            get { return m_MaxZoomValue; }
        }   //MaxZoomValue-Property

        [BrowsableAttribute(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string CopyrightInformation
        {
            get
            {
                string cp = string.Empty;
                try
                {
                    if (m_MapServices != null && m_MapServices.Count > 0)
                    {
                        cp = m_MapServices[0].Copyright;    //nimmt den von dem ersten Kartendienst
                    }
                }
                catch (Exception)
                {
                    cp = string.Empty;
                }
                return cp;
            }
        }   //CopyrightInformation-Property

        public bool SetMapServiceOffline(string ProjectBasePath, List<MapServiceItem> MapServices, string MapServiceName)
        {
            m_TilesBasePath = string.Empty;             //Cache für den Kachelbasispfad löschen

            bool bRetVal = false;
            try
            {
                MapServiceItem mapService = MapServices.Find(delegate(MapServiceItem MSI) { return MSI.Name.Equals(MapServiceName); });
                if (mapService != null)
                {
                    m_MapServices.Clear();
                    m_MapServices.Add(mapService);     //Es kann nur einen aktuellen Kartendienst geben; der interne Kartendienstdatenpool wird neu gesetzt
                    m_MapService = mapService;          //Aktueller Kartendienst
                    m_TilesCounter = 0;
                    m_MapServiceIndex = 0;
                    m_IsOnlineMode = false;
                    bRetVal = SetMapServiceOfflineInternal(ProjectBasePath);
                }
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }   //

        public bool SetMapServiceOnline(List<MapServiceItem> MapServices, string MapServiceName)
        {
            bool bRetVal = false;
            try
            {
                //Es wird an einer Stelle nach dem Kartendienst gesucht, anschließend wird der Kartendienst bis zum Ende 
                //der Liste verwendet. Die Liste muss entsprechend sortiert werden!
                List<MapServiceItem> mapServices = MapServices.FindAll(delegate(MapServiceItem MSI) { return MSI.Name.Equals(MapServiceName); });
                
                if (mapServices != null && mapServices.Count > 0)
                {
                    m_MapServices.Clear();                  //Quellpool löschen; es können auch mehrer Quellen gesetzt sein
                    foreach (MapServiceItem ms in mapServices)
                    {
                        m_MapServices.Add(new MapServiceItem(ms));
                    }
                    m_MapService = m_MapServices[0];        //Aktueller Kartendienst
                    m_TilesCounter = 0;
                    m_MapServiceIndex = 0;
                    m_IsOnlineMode = true;
                    bRetVal = SetMapServiceOnlineInternal();
                }
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }   //

        public bool GetMinMaxZoomValue(out int nMinZoomValue, out int nMaxZoomValue)
        {
            bool bRetVal = false;
            nMinZoomValue = 0;
            nMaxZoomValue = 0;
            try
            {
                if (m_MapServices != null && m_MapServices.Count > 0)
                {
                    nMinZoomValue = m_MapServices[0].MinimumZoomValue;
                    nMaxZoomValue = m_MapServices[0].MaximumZoomValue;
                    bRetVal = true;

                    m_TestCounter++;
                }
            }
            catch (Exception)
            {
                nMinZoomValue = 0;
                nMaxZoomValue = 0;
                bRetVal = false;
            }
            return bRetVal;
        }   //GetMinMaxZoomValue

        int m_TestCounter = 0;

        /// <summary>
        /// Methode liefert den Kachelmittelpunkt entsprechend eines Zoomfaktors im Online- oder Offline-Betrieb
        /// </summary>
        /// <returns>Die Rückgabe enthält den kalkulierten Index der Kachel, falls Fehler ist der Wert -1</returns>
        public int GetCenterTileIndexX(int nZoomValue)
        {
            
            int nRetVal = 0;
            int nMinZoomFolderValue = 0;
            int nMaxZoomFolderValue = 0;
            try
            {
                if (m_IsOnlineMode && m_MapServices != null && m_MapServices.Count > 0)
                {
                    //doppelte Anzahl der Kacheln durch 2, somit ist der Mittelpunkt bestimmbar, die erste Kachel beginnt dann ganz links (mit 0)
                    nRetVal = System.Convert.ToInt32(CalcMaxTile(nZoomValue) / 2);
                }   //if
                else
                {
                    //Im Offline-Modus muss man sich an die Struktur halten. Aus ZoomFolder und XFolder gibt es den Mittelpunkt
                    if (DirectoryGetMinMaxIndex(TilesBasePath + PathSep + nZoomValue.ToString() + PathSep, false, out nMinZoomFolderValue, out nMaxZoomFolderValue))
                    {
                        nRetVal = (nMinZoomFolderValue + nMaxZoomFolderValue) / 2;
                    }
                    else
                    {
                        nRetVal = -1;
                    }
                }   //else
            }
            catch (Exception)
            {
                nRetVal = -1;
            }

            return nRetVal;
        }   //GetCenterTileIndexX()

        /// <summary>
        /// Methode liefert den Kachelmittelpunkt entsprechend eines Zoomfaktors im Online- oder Offline-Betrieb
        /// </summary>
        /// <returns>Die Rückgabe enthält den kalkulierten Index der Kachel, falls Fehler ist der Wert -1</returns>
        public int GetCenterTileIndexY(int nZoomValue, int nTileXIndex)
        {

            int nRetVal = 0;
            int nMinZoomFolderValue = 0;
            int nMaxZoomFolderValue = 0;
            try
            {
                if (m_IsOnlineMode && m_MapServices != null && m_MapServices.Count > 0)
                {
                    //doppelte Anzahl der Kacheln durch 2, somit ist der Mittelpunkt bestimmbar, die erste Kachel beginnt dann ganz links (mit 0)
                    nRetVal = System.Convert.ToInt32(CalcMaxTile(nZoomValue) / 2);
                }   //if
                else
                {
                    //Im Offline-Modus muss man sich an die Struktur halten. Aus ZoomFolder, XFolder und letztlich YFile wird der Mittelpunkt bestimmt
                    if (FilesGetMinMaxIndex(TilesBasePath + PathSep + nZoomValue.ToString() + PathSep + nTileXIndex.ToString() + PathSep, false, out nMinZoomFolderValue, out nMaxZoomFolderValue))
                    {
                        nRetVal = (nMinZoomFolderValue + nMaxZoomFolderValue) / 2;
                    }
                    else
                    {
                        nRetVal = -1;
                    }
                }   //else
            }
            catch (Exception)
            {
                nRetVal = -1;
            }

            return nRetVal;
        }   //GetCenterTileIndexY()

        /// <summary>
        /// Methode registriert einen Client im WorkerThread zur Lieferung an Kacheln
        /// </summary>
        /// <param name="ResponseMethod">Die ResponseMethod soll zur Abfrage asynchron verwendet werden</param>
        public int RegisterClient(ReceiveTiles ResponseMethod)
        {
            ++m_ClientCounter;
            lock (m_SyncLock)
            {
                m_ClientResponseMethods.Add(m_ClientCounter, ResponseMethod);
            }
            return m_ClientCounter;
        }   //RegisterClient


        /// <summary>
        /// Methode de-registriert einen Client im WorkerThread zur Lieferung von Kacheln
        /// </summary>
        public void RemoveClient(int ClientID)
        {
            ClearAllRequests(ClientID);

            lock (m_SyncLock)
            {
                if (m_ClientResponseMethods.ContainsKey(ClientID))
                {
                    m_ClientResponseMethods.Remove(ClientID);
                }
            }
        }   //RemoveClient

        /// <summary>
        /// Methode löscht alle Anfragen über alle Clients
        /// </summary>
        public bool ClearAllRequests()
        {
            bool bStatus = true;

            lock (m_SyncLock)
            {
                m_CancelCurrentQueries = true;
                m_Queries.Clear();
            }
            return bStatus;
        }   //ClearAllRequests

        /// <summary>
        /// Methode löscht alle Anfragen eines einzelnen Clients
        /// </summary>
        public bool ClearAllRequests(int ClientID)
        {
            bool bStatus = true;
            lock (m_SyncLock)
            {
                m_Queries.RemoveAll(delegate(TileQueryContainer TQC) { return TQC.ClientID == ClientID; });
            }

            return bStatus;
        }   //ClearAllRequests
        
        

        
        /// <summary>
        /// Asynchrone Anfrage einer MapTile-Liste an den Hintergrundthread, der die Worker-Methode aufruft
        /// </summary>
        /// <param name="ClientID">Eindeutige Identifizierung des Clients zur Lieferung einer Kartenkachel</param>
        /// <param name="ClearOldRequest">Zur Auswahl, ob bestehende Auslieferungen vorher gelöscht werden</param>
        /// <param name="MapTiles">Anfrageliste von Kacheln</param>
        public void RequestTilesAsync(int ClientID, bool ClearOldRequest, List<MapTile> MapTiles)
        {
            if (MapService == null || MapTiles == null || MapTiles.Count < 1)
            {
                return;
            }
            if (ClearOldRequest)
            {
                ClearAllRequests(ClientID);
            }

            //Data-Source for Tile-Server
            List<string> TileSource = new List<string>();
            for (int i = 0; i < MapTiles.Count; i++)
            {
                TileSource.Add(TilesBasePath);
            }
           

            lock (m_SyncLock)
            {
                m_Queries.Add(new TileQueryContainer(m_IsOnlineMode, ClientID, m_MapTileService, MapTiles, TileSource));
            }
        }   //RequestTilesAsync

        public void QuitDoWork()
        {
            if (m_QuitDoWork == false)
            {
                m_QuitDoWork = true;
            }
        }   //QuitDoWork

        internal class TileQueryContainer
        {
            public int ClientID;
            public IMapTileService Service;
            public List<MapTile> MapTiles;
            public List<string> Server;
            public bool IsOnlineMode = true;
            
            public TileQueryContainer(bool IsOnlineMode, int ClientID, IMapTileService Service, List<MapTile> MapTiles, List<string> Server)
            {
                this.IsOnlineMode = IsOnlineMode;
                this.ClientID = ClientID;
                this.Service = Service;
                this.MapTiles = MapTiles;
                this.Server = Server;
            }
        }   //TileQueryContainer()
        
        private void DoWork()
        {
            string sServer = string.Empty;  //Server aus der Server-Liste
            string sPath = string.Empty;    //Aufgerufener Serveraufruf
            int nPackageSize = 5;           //Auslieferung von 5 Kacheln

            //wird für Timings-Tests bzw. Dummy-Kacheln benutzt
            Font fontTiles = new Font("Arial", 8);

            //Informationspakete, die den Queue-Inhalt abbilden und damit zu synchronisierende Parameter
            //bestehen aus den Queue-Inhalten Client, Anfrage und Server
            TileQueryContainer TQC = null;

            List<MapTile> refMapTilesTmp = new List<MapTile>();
            try
            {
                while (m_Context != null && m_QuitDoWork == false)
                {
                    ReceiveTiles ResponseMethod = null;

                    TQC = null;
                    lock (m_SyncLock)
                    {
                        m_CancelCurrentQueries = false;  //only together with taking a query, so that a ClearAllRequests in between is not lost
                        if (m_Queries.Count > 0)
                        {
                            TQC = m_Queries[0];
                            m_Queries.RemoveAt(0);
                        }
                    }   //lock
                    if (TQC == null)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    
                    lock (m_SyncLock)
                    {
                        if (m_ClientResponseMethods != null && m_ClientResponseMethods.ContainsKey(TQC.ClientID))
                        {
                            ResponseMethod = m_ClientResponseMethods[TQC.ClientID];
                        }
                    }   //lock
                    if (ResponseMethod == null)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    try
                    {
                        refMapTilesTmp.Clear();

                        //Auslieferung der einzelnen Kacheln des angefragten MapTiles
                        foreach (MapTile mt in TQC.MapTiles)
                        {
                            if (m_CancelCurrentQueries == true)
                            {
                                refMapTilesTmp.Clear();
                                break;
                            }

                            //Kartenserver aus der Liste der Kartenserver abrufen, der Eintrag wird anschließend gelöscht
                            if (TQC.Server != null && TQC.Server.Count > 0)
                            {
                                sServer = TQC.Server[0];
                                TQC.Server.RemoveAt(0);
                            }
                            else
                            {
                                sServer = string.Empty;
                            }

                            //nur vernünftige Werte abrufen
                            if (mt.Zoom >= 0 && mt.TileIndex.X >= 0 && mt.TileIndex.Y >= 0)
                            {
                                //nur vernünftige Werte abrufen
                                int nMaxTile = System.Convert.ToInt32(CalcMaxTile(mt.Zoom));
                                if (mt.TileIndex.X < nMaxTile && mt.TileIndex.Y < nMaxTile && !string.IsNullOrEmpty(sServer))
                                {
                                    try
                                    {
                                        if (TQC.IsOnlineMode)
                                        {
                                            //Abfrage aus dem Internet als Bitmap
                                            //entsprechend der Offlinebedingung muss dieser Wert in den Cache geschrieben werden (Methode ResponseTilesAsync(List<MapTile> MapTiles))
                                            mt.Data = TQC.Service.GetTileImage(mt, sServer, null);
                                        }
                                        else
                                        {
                                            //Abfrage und Auslieferung aus dem Cache
                                            sPath = sServer + PathSep + mt.Zoom.ToString() + PathSep + mt.TileIndex.X.ToString() + PathSep + mt.TileIndex.Y.ToString() + ".png";
                                            if (File.Exists(sPath) == true)
                                            {
                                                mt.Data = Jalvanor.JalvaNor.Framework.DataTypes.NImage.BitmapFromFile(sPath);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        mt.Data = null;
                                    }
                                }
                            }

                            //Wenn Bitmapauslieferung gestört ist --> Hilfsbitmap erzeugen, das für Offset- und 
                            //Indextests im Map-Control selber dienen kann
                            if (mt.Data == null)
                            {
                                Graphics GraphicsTile = null;
                                try
                                {
                                    mt.Data = new Bitmap(TileSize.Width, TileSize.Height);
                                    GraphicsTile = Graphics.FromImage(mt.Data);
                                    GraphicsTile.FillRectangle(Brushes.DarkGray, 0, 0, TileSize.Width, TileSize.Height);
                                    //Sollte Speicherkritisch sein wegen Repaint-Ereignis und Timings-Geschwindigkeit
                                    GraphicsTile.DrawString("ZI:" + mt.Zoom.ToString(), fontTiles, Brushes.Black, 2, 64);
                                    GraphicsTile.DrawString("XI: " + mt.TileIndex.X.ToString(), fontTiles, Brushes.Black, 2, 128);
                                    GraphicsTile.DrawString("YI: " + mt.TileIndex.Y.ToString(), fontTiles, Brushes.Black, 2, 192);
                                    GraphicsTile.Dispose();
                                }
                                catch (Exception)
                                {
                                    if (GraphicsTile != null)
                                    {
                                        GraphicsTile.Dispose();
                                        GraphicsTile = null;
                                    }
                                    mt.Data = null;
                                }
                            }
                            refMapTilesTmp.Add(mt);


                            //nach 5 Kacheln, die empfangen wurden, wird die Pakettabelle ausgeliefert
                            if (refMapTilesTmp.Count >= nPackageSize)
                            {
                                List<MapTile> TilesToSend = new List<MapTile>();
                                //move the tiles to TilesToSend and refresh MapTileList
                                foreach (MapTile mtLoaded in refMapTilesTmp)
                                {
                                    TilesToSend.Add(new MapTile(mtLoaded)); //full data copy
                                }

                                if (m_Context != null && ResponseMethod != null && m_CancelCurrentQueries == false)
                                {
                                    m_Context.Post(delegate(object state)
                                    {
                                        ResponseMethod(TilesToSend);
                                    }, null);
                                }
                                else
                                {
                                    TilesToSend = null;
                                }
                                refMapTilesTmp.Clear();
                            }   //if (refMapTilesTmp.Count >= nPackageSize)

                            //ExitThread
                            if (m_Context == null)
                            {
                                return;
                            }
                        }   //foreach (MapTile mt in TQC.MapTiles)

                        if (m_Context == null)
                        {
                            return;
                        }

                        //Rest der Queue (max. nPackageSize-1) muss auch noch ausgeliefert werden
                        if (m_CancelCurrentQueries == false && refMapTilesTmp.Count > 0)
                        {
                            List<MapTile> TilesToSend = new List<MapTile>();
                            //move the tiles to TilesToSend and refresh MapTileList
                            foreach (MapTile mtLoaded in refMapTilesTmp)
                            {
                                TilesToSend.Add(new MapTile(mtLoaded)); //full data copy
                            }

                            if (m_Context != null && ResponseMethod != null && m_CancelCurrentQueries == false)
                            {
                                m_Context.Post(delegate(object state)
                                {
                                    ResponseMethod(TilesToSend);
                                }, null);
                            }
                            else
                            {
                                TilesToSend = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //a failed query ends only itself, the worker goes on with the next one
                    }

                }   //while (m_Context != null && m_QuitDoWork == false)
            }
            catch (Exception)
            {
            }
            finally
            {
                TQC = null;
                fontTiles.Dispose();
                refMapTilesTmp = null;
            }
        }   //DoWork()


        #region public - defined methods
        public static double CalcMaxTile(int nZoomLevel)
        {
            return Math.Pow(2, nZoomLevel);
        }   //CalcMaxTile

        /// <summary>
        /// Methode rechnet die StartTileIndexXY für eine gewählte Zoomebene und einen Spacialbereich aus
        /// Die Achsenanordnung des ScreenImages ist im Gegensatz zur Karte entgegengesetzt. Außerdem gibt es 
        /// keinen negativen Bereich.
        /// </summary>
        /// <param name="nZoomLevel">Zoomlevel für die Graphikgröße</param>
        /// <param name="RectDMercator">Spacialinformationen in Metern</param>
        /// <param name="nStartTileIndexX">Index der linken Kachel</param>
        /// <param name="nStartTileIndexY">Index der oberen Kachel</param>
        /// <param name="nStopTileIndexX">Index der rechten Kachel</param>
        /// <param name="nStopTileIndexY">Index der unteren Kachel</param>
        public static bool CalcStartTileIndexXY(int nZoomLevel, RectD RectDMercator,
            ref int nStartTileIndexX, ref int nStartTileIndexY, ref int nStopTileIndexX, ref int nStopTileIndexY)
        {
            bool retVal = false;
            try
            {
                //Maximaler Kachelindex pro Ebene entsprechend ZoomLevel
                int nMaxTile = System.Convert.ToInt32(Math.Pow(2, nZoomLevel));
                int nMaxTileIndex = nMaxTile - 1;
                //Mittlerer Ebenenwert
                int nTileAxisOffset = nMaxTile / 2;
                if (nTileAxisOffset < 0)
                {
                    nTileAxisOffset = 0;
                }
                double rdMapsize = Tools.rdEarthCircumference / System.Convert.ToDouble(nMaxTile);
                //40075016.68557849 = 6378137 * 2π Länge des Kartenumfangs in Metern

                RectD rdRectDMercator = new RectD(RectDMercator);       //zur Sicherheit neues Objekt erstellen

                //Der screen ist anders angeordnet: oben links ist 0. Zusätzlich ist das Koordinatensystem für die Breitengrade negativ 0 ist in der Mitte.

                //für die linke Seite die Auflösungs-/Kachelposition bestimmen
                nStartTileIndexX = System.Convert.ToInt32(Math.Floor(rdRectDMercator.Left / rdMapsize)) + nTileAxisOffset;
                if (nStartTileIndexX < 0)
                {
                    nStartTileIndexX = 0;
                }
                else if (nStartTileIndexX > nMaxTileIndex)
                {
                    nStartTileIndexX = nMaxTileIndex;
                }

                //für die obere Seite die Auflösungs-/Kachelposition bestimmen
                nStartTileIndexY = nTileAxisOffset - System.Convert.ToInt32(Math.Floor(rdRectDMercator.Top / rdMapsize)) - 1;
                if (nStartTileIndexY < 0)
                {
                    nStartTileIndexY = 0;
                }
                else if (nStartTileIndexY > nMaxTileIndex)
                {
                    nStartTileIndexY = nMaxTileIndex;
                }

                //für die rechte Seite die Auflösungs-/Kachelposition bestimmen
                nStopTileIndexX = System.Convert.ToInt32(Math.Floor(rdRectDMercator.Right / rdMapsize)) + nTileAxisOffset;
                if (nStopTileIndexX < 0)
                {
                    nStopTileIndexX = 0;
                }
                else if (nStopTileIndexX > nMaxTileIndex)
                {
                    nStopTileIndexX = nMaxTileIndex;
                }

                //für die untere Seite die Auflösungs-/Kachelposition bestimmen
                nStopTileIndexY = nTileAxisOffset - System.Convert.ToInt32(Math.Floor(rdRectDMercator.Bottom / rdMapsize)) - 1;
                if (nStopTileIndexY < 0)
                {
                    nStopTileIndexY = 0;
                }
                else if (nStopTileIndexY > nMaxTileIndex)
                {
                    nStopTileIndexY = nMaxTileIndex;
                }

                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }   //CalcStartTileIndexXY()

        public static bool CalcStartTileIndexXY(int nZoomLevel, double rdMercatorLeft, double rdMercatorTop,
            ref int nStartTileIndexX, ref int nStartTileIndexY, ref int nPixelOffsetLeft, ref int nPixelOffsetTop, ref double rdMaxTile)
        {
            bool bLeft = true;
            rdMaxTile = CalcMaxTile(nZoomLevel);
            return CalcStartTileIndexXY(bLeft, rdMaxTile, rdMercatorLeft, rdMercatorTop, ref nStartTileIndexX, ref nStartTileIndexY, ref nPixelOffsetLeft, ref nPixelOffsetTop);
        }

        /// <summary>
        /// Methode errechnet die Position, wo die erste Kachel für ein linkes Eck liegt, um anschließend den Versatz zu messen
        /// </summary>
        /// <param name="bLeft">Gibt an, ob die Oberfläche für einen linken oder rechten Kantenbereich erstellt wird</param>
        /// <param name="rdMaxTile">Maximale Kachelzahl</param>
        /// <param name="rdMercatorLeft">Kartenkoordinate zum linken Kantenbereich</param>
        /// <param name="rdMercatorTop">Kartenkoordinate zum oberen Kantenbereich</param>
        /// <param name="nTileIndexX">TileIndex, der für den linken Kantenbereich liegt</param>
        /// <param name="nPixelOffsetLeft">Pixeloffset des linken Kantenbereich-Kachelindex</param>
        public static bool CalcStartTileIndexXY(bool bLeft, double rdMaxTile, double rdMercatorLeft, double rdMercatorTop,
            ref int nTileIndexX, ref int nTileIndexY, ref int nPixelOffsetLeft, ref int nPixelOffsetTop)
        {
            bool bRetVal = false;
            try
            {
                double rdTileX;     //Kalkulierter Kachelwert
                double rdTileSum;   //Gesamtsumme des Kartenbereiches

                double rdTileUnit = 1.0 / TileSize.Width;

                //rdMerkatorLeft importiert X - Wert
                //Zur Basis wird die Mittellinie des Kartensatzes genommen
                rdTileX = rdMercatorLeft * Tools.m_rd1_EarthCircum + 0.5;

                //Umrechung zur Kartengröße
                rdTileX = rdTileX * TileSize.Width * rdMaxTile;

                //Verschiebung der Mittellinie abhängig davon, ob Kartenkacheln am linken oder rechten Rand geholt werden
                if (bLeft == true)
                {
                    rdTileX = Math.Floor(rdTileX);
                    nTileIndexX = (int)Math.Floor(rdTileX * rdTileUnit);
                }
                else
                {
                    rdTileX = Math.Ceiling(rdTileX);
                    nTileIndexX = (int)Math.Ceiling(rdTileX * rdTileUnit);
                }

                //Kalkulierten Anteil feststellen
                rdTileSum = (double)nTileIndexX * TileSize.Width;

                //Offset zwischen Anforderung auf dem Kachel abschätzen
                nPixelOffsetLeft = (int)(rdTileSum - rdTileX);

                //rdMerkatorLeft importiert Y - Wert
                //Zur Basis wird die Mittellinie des Kartensatzes genommen
                rdTileX = 0.50 - rdMercatorTop * Tools.m_rd1_EarthCircum;

                //Umrechung zur Kartengröße
                rdTileX = rdTileX * TileSize.Width * rdMaxTile;

                //Verschiebung der Mittellinie abhängig davon, ob Kartenkacheln am linken oder rechten Rand geholt werden
                if (bLeft == true)
                {
                    rdTileX = Math.Floor(rdTileX);
                    nTileIndexY = (int)Math.Floor(rdTileX * rdTileUnit);
                }
                else
                {
                    rdTileX = Math.Ceiling(rdTileX);
                    nTileIndexY = (int)Math.Ceiling(rdTileX * rdTileUnit);
                }

                //Kalkulierten Anteil feststellen
                rdTileSum = (double)nTileIndexY * TileSize.Width;

                //Offset zwischen Anforderung auf dem Kachel abschätzen
                nPixelOffsetTop = (int)(rdTileSum - rdTileX);

                bRetVal = true;
            }
            catch (Exception)
            {
            }
            return bRetVal;
        }   //CalcStartTileIndexXY()



        public static long CalcNumberOfTiles(int ZoomStartLevel, int ZoomStopLevel, RectD RectDMercator)
        {
            long nRetVal = 0;

            if (RectDMercator.IsEmpty == true)
            {
                return 0;
            }

            int nLeftTileXIndex = 0;
            int nTopTileYIndex = 0;
            int nRightTileXIndex = 0;
            int nBottomTileYIndex = 0;
            long nTilesCount = 0;
            long nMaxTileIndex = 0;
            long nDiffTileXIndex = 0;

            try
            {
                for (int i = ZoomStartLevel; i <= ZoomStopLevel; i++)
                {
                    nLeftTileXIndex = 0;
                    nTopTileYIndex = 0;
                    nRightTileXIndex = 0;
                    nBottomTileYIndex = 0;

                    if (CalcStartTileIndexXY(i, RectDMercator, ref nLeftTileXIndex,
                        ref nTopTileYIndex, ref nRightTileXIndex, ref nBottomTileYIndex) == false)
                    {
                        return -1;
                    }

                    if (nLeftTileXIndex <= nRightTileXIndex)
                    {
                        nDiffTileXIndex = (1 + nRightTileXIndex - nLeftTileXIndex);
                    }
                    else
                    {
                        nMaxTileIndex = System.Convert.ToInt64(Math.Pow(2, i));
                        nDiffTileXIndex = (1 + (nMaxTileIndex - nLeftTileXIndex) + nRightTileXIndex);
                    }
                    
                    nRetVal += Math.Abs((1 + nBottomTileYIndex - nTopTileYIndex) * nDiffTileXIndex);

                }   //for
            }
            catch (Exception)
            {
                nRetVal = 0;
            }

            return nRetVal;
        }   //CalcNumberOfTiles

        public static bool ForeachTilePath(int nZoomLevel, RectD RectDMercator, TilePathAction Method, object Parameter)
        {
            bool bRetVal = false;
            bool stop = false;

            if (Method == null)
            {
                return false;
            }

            int nLeftTileXIndex = 0;
            int nTopTileYIndex = 0;
            int nRightTileXIndex = 0;
            int nBottomTileYIndex = 0;

            int nLoopStates = 1;
            int nColumnBegin = 0;
            int nColumnEnd = 0;
            string pathSep = Path.DirectorySeparatorChar.ToString();

            try
            {
                if (CalcStartTileIndexXY(nZoomLevel, RectDMercator, ref nLeftTileXIndex, ref nTopTileYIndex,
                    ref nRightTileXIndex, ref nBottomTileYIndex))
                {
                    if (nLeftTileXIndex <= nRightTileXIndex)
                    {
                        nLoopStates = 1;
                        nColumnBegin = nLeftTileXIndex;
                        nColumnEnd = nRightTileXIndex;
                    }
                    else
                    {
                        nLoopStates = 2;
                        nColumnBegin = nLeftTileXIndex;
                        nColumnEnd = System.Convert.ToInt32(Math.Pow(2, nZoomLevel)) - 1;
                    }

                    for (int i = 0; i < nLoopStates; i++)
                    {
                        if (stop == true)
                        {
                            break;
                        }

                        //For Current Zoom-Level count all Files that have to be delete from Path-Tree
                        for (int j = nColumnBegin; j <= nColumnEnd; j++)
                        {
                            if (stop == true)
                            {
                                break;
                            }
                            for (int k = nTopTileYIndex; k <= nBottomTileYIndex; k++)
                            {
                                if (Method(pathSep + nZoomLevel.ToString() + pathSep + j.ToString() + pathSep + k.ToString() + ".png", Parameter) == false)
                                {
                                    stop = true;
                                    break;
                                }
                            }   //for
                        }   //for

                        if (nLoopStates > 1)
                        {
                            nColumnBegin = 0;
                            nColumnEnd = nRightTileXIndex;
                        }
                    }   //for

                    if (stop == false)
                    {
                        bRetVal = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }   //ForeachTilePath
  
        public List<string> GetTilePaths(int nZoomLevel, RectD RectDMercator)
        {
            List<string> strTilePaths = new List<string>();

            int nLeftTileXIndex = 0;
            int nTopTileYIndex = 0;
            int nRightTileXIndex = 0;
            int nBottomTileYIndex = 0;

            int nLoopStates = 1;
            int nColumnBegin = 0;
            int nColumnEnd = 0;

            try
            {
                if (CalcStartTileIndexXY(nZoomLevel, RectDMercator, ref nLeftTileXIndex, ref nTopTileYIndex,
                    ref nRightTileXIndex, ref nBottomTileYIndex))
                {
                    if (nLeftTileXIndex <= nRightTileXIndex)
                    {
                        nLoopStates = 1;
                        nColumnBegin = nLeftTileXIndex;
                        nColumnEnd = nRightTileXIndex;
                    }
                    else
                    {
                        nLoopStates = 2;
                        nColumnBegin = nLeftTileXIndex;
                        nColumnEnd = System.Convert.ToInt32(Math.Pow(2, nZoomLevel)) - 1;
                    }

                    for (int i = 0; i < nLoopStates; i++)
                    {
                        //For Current Zoom-Level count all Files that have to be delete from Path-Tree
                        for (int j = nColumnBegin; j <= nColumnEnd; j++)
                        {
                            for (int k = nTopTileYIndex; k <= nBottomTileYIndex; k++)
                            {
                                strTilePaths.Add(PathSep + nZoomLevel.ToString() + PathSep + j.ToString() + PathSep + k.ToString() + ".png");
                            }   //for
                        }   //for

                        if (nLoopStates > 1)
                        {
                            nColumnBegin = 0;
                            nColumnEnd = nRightTileXIndex;
                        }
                    }   //for
                }
            }
            catch (Exception)
            {
                strTilePaths.Clear();
            }

            return strTilePaths;
        }   //GetTilePaths

        #endregion






        #region protected methods

        protected bool SetMapServiceOfflineInternal(string ProjectBasePath)
        {
            bool bRetVal = false;
            try
            {
                ClearAllRequests();
                m_TilesBasePath = string.Empty;
                if (string.IsNullOrEmpty(ProjectBasePath) == false && m_MapServices != null && m_MapServices.Count > 0)
                {
                    DirectoryInfo di = new DirectoryInfo(ProjectBasePath + PathSep + m_MapServices[0].Name);
                    if (di.Exists == true)
                    {
                        m_TilesBasePath = di.FullName;
                        DirectoryGetMinMaxIndex(m_TilesBasePath, false, out m_MinZoomValue, out m_MaxZoomValue);
                        bRetVal = true;
                    }
                }   //if
            }
            catch (Exception)
            {
            }

            if (bRetVal == false)
            {
                m_MinZoomValue = 0;
                m_MaxZoomValue = 0;
            }

            return bRetVal;
        }   //SetMapServiceOfflineInternal

        protected bool SetMapServiceOnlineInternal()
        {
            bool bRetVal = false;
            try
            {
                m_TilesBasePath = string.Empty;
                MapServiceItem mapService = this.MapService;
                if (mapService != null)
                {
                    m_TilesBasePath = mapService.URL;
                    m_MinZoomValue = mapService.MinimumZoomValue;
                    m_MaxZoomValue = mapService.MaximumZoomValue;
                    bRetVal = true;
                }
            }
            catch (Exception)
            {
            }

            if (bRetVal == false)
            {
                m_MinZoomValue = 0;
                m_MaxZoomValue = 0;
            }

            return bRetVal;
        }   //SetMapServiceOnlineInternal

        /// <summary>
        /// Methode sucht für einen bereits geprüften Ordner die niedrigsten und höchsten Verzeichnisnamen raus
        /// </summary>
        /// <param name="Path">Zu geprüftes Verzeichnispfad und nur auf Verzeichnissnahmen anwendbar und nur auf Zahlen testbar</param>
        /// <param name="MinIndex">Kleinster Index des Verzeichnisses</param>
        /// <param name="MaxIndex">Grösster Index des Verzeichnisses</param>
        /// <returns>False, falls Pfad inexistent</returns>
        public static bool DirectoryGetMinMaxIndex(string Path, bool bNegativeAllowed, out int MinIndex, out int MaxIndex)
        {
            if (string.IsNullOrEmpty(Path) == true || Directory.Exists(Path) == false)
            {
                MinIndex = 0;
                MaxIndex = 0;
                return false;
            }

            MinIndex = int.MaxValue;
            MaxIndex = 0;
            bool bRetVal = false;
            int nTmpIndex = 0;
            DirectoryInfo[] arSubDirInfo = null;
            try
            {
                DirectoryInfo di = new DirectoryInfo(Path);
                arSubDirInfo = di.GetDirectories();

                //der Ordner hält Zoom-Level oder die X-Indizes eines Zoom-Levels (ab Zoom-Level 7 über 100)
                foreach (DirectoryInfo sdi in arSubDirInfo)
                {
                    if (int.TryParse(sdi.Name, out nTmpIndex) == true && (nTmpIndex >= 0 | bNegativeAllowed == true))
                    {
                        if (nTmpIndex < MinIndex)
                        {
                            MinIndex = nTmpIndex;
                        }
                        if (nTmpIndex > MaxIndex)
                        {
                            MaxIndex = nTmpIndex;
                        }
                    }
                }   //foreach 
                bRetVal = (MaxIndex >= MinIndex);
            }
            catch (Exception)
            {
                MinIndex = 0;
                MaxIndex = 0;
            }
            finally
            {
                arSubDirInfo = null;
            }

            if (MinIndex > MaxIndex)
            {
                MinIndex = MaxIndex;
            }

            return bRetVal;
        }   //DirectoryGetMinMaxIndex[int]

        protected bool FilesGetMinMaxIndex(string Path, bool bNegativeAllowed, out int MinIndex, out int MaxIndex)
        {
            if (string.IsNullOrEmpty(Path) == true || Directory.Exists(Path) == false)
            {
                MinIndex = 0;
                MaxIndex = 0;
                return false;
            }

            MinIndex = int.MaxValue;
            MaxIndex = 0;
            bool bRetVal = false;
            int nTmpIndex = 0;
            int nTmpChar = 0;
            DirectoryInfo di;
            FileInfo[] fileInfo = null;
            try
            {
                di = new DirectoryInfo(Path);
                fileInfo = di.GetFiles();
                foreach (FileInfo fi in fileInfo)
                {
                    nTmpChar = fi.Name.IndexOf(".", 0);
                    if (nTmpChar > 0)
                    {
                        if (int.TryParse(fi.Name.Substring(0, nTmpChar), out nTmpIndex) == true && (nTmpIndex >= 0 | bNegativeAllowed == true))
                        {
                            if (nTmpIndex < MinIndex)
                            {
                                MinIndex = nTmpIndex;
                            }
                            if (nTmpIndex > MaxIndex)
                            {
                                MaxIndex = nTmpIndex;
                            }
                        }
                    }
                }   //foreach 
                bRetVal = (MaxIndex >= MinIndex);
            }
            catch (Exception)
            {
                MinIndex = 0;
                MaxIndex = 0;
            }
            finally
            {
                fileInfo = null;
            }
            
            return bRetVal;
        }   //FilesGetMinMaxIndex[string]

        #endregion

    }   //class MapTileManagerBase
}   //Namespace Jalvanor.JalvaNor.Framework.Maps
