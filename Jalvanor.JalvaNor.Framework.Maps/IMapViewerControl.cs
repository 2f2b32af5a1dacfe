namespace Jalvanor.JalvaNor.Framework.Maps
{
  #region Using Directives
  using Jalvanor.JalvaNor.Framework.DataTypes;
  using Jalvanor.JalvaNor.Framework.MapServices;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  #endregion


  /// <summary>
  /// Mouse-functions of the MapViewerControl
  /// </summary>
  public enum eMouseFunctions
  {
    /// <summary>
    /// none is the first member and so holds the value 0, which makes it the default of any field
    /// or array element of this type until something is assigned.
    /// </summary>
    none, // No function
    pan, // Function changes the map position.
    select // Function marks a area.
  }


  /// <summary>
  /// Interface of the map viewer control
  /// </summary>
  internal interface IMapViewerControl
  {
    #region Events
    /// <summary>
    /// Is fired when the busy-state has changed.
    /// </summary>
    event BusyChangedEventHandler OnBusyChanged;
    #endregion

    /// <summary>
    /// Gets the busy-state of the map.
    /// </summary>
    bool IsBusy { get; }

    /// <summary>
    /// Switches the visibility of the crosshairs.
    /// </summary>
    bool CrosshairsVisible { get; set; }
    /// <summary>
    /// Switches the visibility of the grid.
    /// </summary>
    bool GridVisible { get; set; }
    /// <summary>
    /// Switches the visibility of the selection.
    /// </summary>
    bool SelectionVisible { get; set; }

    /// <summary>
    /// Color of the basic background.
    /// </summary>
    Color BackColor { get; set; }
    /// <summary>
    /// Gets or sets crosshair color.
    /// </summary>
    Color CrosshairsColor { get; set; }
    /// <summary>
    /// Gets or sets selection color
    /// </summary>
    Color SelectionColor { get; set; }
    /// <summary>
    /// Gets or sets pre-selection color.
    /// Pre-selection is hold during a left mouse button activity and shows
    /// the area which would be selected if the mouse button would be released.
    /// So the pre-selection appears during a selection only if the
    /// mouse is not being moved.
    /// </summary>
    Color PreSelectionColor { get; set; }

    /// <summary>
    /// Area geo coordinates shown during initialization (Left/Top/Right/Bottom)
    /// </summary>
    [Bindable(true)]
    RectD BoundingBox { get; set; }

    /// <summary>
    /// Gets or sets the center point of the map in world coordinate system.
    /// </summary>
    [Bindable(true)]
    PointD CenterCoordinate { get; set; }

    /// <summary>
    /// Gets or sets the selection rectangle.
    /// </summary>
    [Bindable(true)]
    RectD Selection { get; set; }

    /// <summary>
    /// Gets or sets the zoom value
    /// </summary>
    [Bindable(true)]
    double ZoomValue { get; set; }

    /// <summary>
    /// Gets the minimum possible zoom value
    /// </summary>
    [Bindable(true)]
    double MinZoomValue { get; }

    /// <summary>
    /// Gets the maximum possible zoom value
    /// </summary>
    [Bindable(true)]
    double MaxZoomValue { get; }

    /// <summary>
    /// Gets the actual resolution in X direction
    /// </summary>
    double MetersPerXPixel { get; }

    /// <summary>
    /// Gets the actual resolution in Y direction
    /// </summary>
    double MetersPerYPixel { get; }

    /// <summary>
    /// Map tile manager of the map
    /// </summary>
    MapTileManagerBase MapTileManager { get; set; }

    /// <summary>
    /// Copyright information as string.
    /// </summary>
    string CopyrightInformation { get; }

    /// <summary>
    /// Copyright information as string.
    /// </summary>
    [Bindable(true)]
    string DefaultCopyrightText { get; set; }

    #region Localization
    /// <summary>
    /// Title of the message shown when the selection is changing.
    /// </summary>
    string MsgSelectionChangingTitle { set; }

    /// <summary>
    /// Message shown when the selection is changing.
    /// </summary>
    string MsgSelectionChanging { set; }
    #endregion


    /// <summary>
    /// The names differ from the drawer's SuspendUpdate and ResumeUpdate but the signatures match,
    /// and the interface itself does not say how the two pairs relate.
    /// </summary>
    void SuspendDrawerUpdate();
    void ResumeDrawerUpdate(bool Update);
    /// <summary>
    /// The parameter is typed as IMapDrawerBase, so any implementation of the public drawer
    /// contract can be passed in together with the CopyParameters flag.
    /// </summary>
    bool SetMapDrawer(IMapDrawerBase MapDrawer, bool CopyParameters);
    bool FreeStart();
    bool SetCenterCoordinate(PointD CenterCoordinate);
    bool SetCenterCoordinate(PointD CenterCoordinate, double ZoomValue);
    bool SetCenterCoordinate(PointD CenterCoordinate, double MinWidth, double MinHeight);
    /// <summary>
    /// The signature is identical to the drawer's, and as there, the out PointD must be assigned on
    /// every normal return.
    /// </summary>
    bool GetPixelPointInMercator(Point PixelXY, out PointD MercatorCoordinate);
    bool ValidatePoint(Point PointToValidate);
    bool GetValidMapArea(out Rectangle Rect);
    /// <summary>
    /// Only the viewer declares this method, not the drawer. It takes an integer pixel point and
    /// returns the coordinate through an out PointD, which again must be assigned on every normal
    /// return.
    /// </summary>
    bool CalcCurserCoordinate(System.Drawing.Point MouseCursor, out PointD MouseCoordinate);
    bool PanViewPixels(int DeltaXPixel, int DeltaYPixel);
    bool PanViewSteps(int StepX, int StepY);
    /// <summary>
    /// Steps is a signed int, so negative values can be expressed, but the contract does not fix
    /// which sign zooms in.
    /// </summary>
    bool ZoomInOut(int Steps);
    void ClearSelection();
    /// <summary>
    /// ClearSelection and Requery have the same signatures on the drawer, so the viewer exposes
    /// both operations with nothing extra in their parameters.
    /// </summary>
    bool Requery();
  }
}
