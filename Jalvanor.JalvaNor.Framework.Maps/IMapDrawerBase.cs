/*
 * Declares what a map drawer must provide so a host can hand rendering and input over to it. The
 * host passes in size changes, a Graphics to paint into and mouse events. The drawer answers
 * through OnRedraw, OnBusyChanged and the PropertyChanged event it inherits from
 * INotifyPropertyChanged. View state such as ZoomValue, CenterCoordinate and Selection is exposed
 * as settable properties, several marked Bindable so they can take part in Windows Forms data
 * binding. The two localization strings are write-only, so callers can supply the text but never
 * read it back.
 */
namespace Jalvanor.JalvaNor.Framework.Maps
{
  #region Using Directives
  using Jalvanor.JalvaNor.Framework.DataTypes;
  using Jalvanor.JalvaNor.Framework.MapServices;
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  #endregion


  /// <summary>
  /// Interface of all MapDrawers.
  /// </summary>
  public interface IMapDrawerBase : INotifyPropertyChanged
  {

    #region Events
    /// <summary>
    /// Is fired when the map has to be redrawn.
    /// </summary>
    event EventHandler OnRedraw;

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
    /// Declared alongside ResumeUpdate, but nothing in the contract enforces that calls come in
    /// pairs or in order, so each implementation decides what an unmatched call does.
    /// </summary>
    void SuspendUpdate();
    void ResumeUpdate(bool Update);
    bool FreeStart();
    bool SetCenterCoordinate(PointD CenterCoordinate);
    /// <summary>
    /// The overloads differ only in what accompanies the centre: nothing, an explicit ZoomValue, or
    /// a MinWidth and MinHeight given as doubles.
    /// </summary>
    bool SetCenterCoordinate(PointD CenterCoordinate, double ZoomValue);
    bool SetCenterCoordinate(PointD CenterCoordinate, double MinWidth, double MinHeight);
    /// <summary>
    /// PixelXY is an integer System.Drawing.Point, and the result comes back through an out
    /// parameter that C# requires the implementation to assign on every normal return, whatever
    /// bool it returns.
    /// </summary>
    bool GetPixelPointInMercator(Point PixelXY, out PointD MercatorCoordinate);
    bool ValidatePoint(Point PointToValidate);
    /// <summary>
    /// The same out rule applies here: Rect is always assigned when the method returns normally.
    /// </summary>
    bool GetValidMapArea(out Rectangle Rect);
    /// <summary>
    /// This takes integer pixel deltas, while PanViewSteps below takes step counts in the same int
    /// form, so the two methods give two units for one kind of move.
    /// </summary>
    bool PanViewPixels(int DeltaXPixel, int DeltaYPixel);
    bool PanViewSteps(int StepX, int StepY);
    bool ZoomInOut(int Steps);
    void OnSizeChanged(Size NewSize);
    /// <summary>
    /// The caller owns the Graphics and its lifetime, so the drawer only draws into it and does not
    /// keep a surface of its own.
    /// </summary>
    void DrawMap(Graphics g);

    /// <summary>
    /// Only the press carries an eMouseFunctions value, so the mode can change from one press to
    /// the next, while the later up, move and leave calls carry no mode.
    /// </summary>
    void MouseDown(MouseEventArgs e, eMouseFunctions MouseFunction);
    void MouseUp(MouseEventArgs e);
    void MouseMove(MouseEventArgs e);
    void MouseLeave(EventArgs e);
    /// <summary>
    /// In Windows Forms, MouseEventArgs.Delta holds the wheel movement, which is a multiple of 120
    /// per notch.
    /// </summary>
    void MouseWheel(MouseEventArgs e);

    bool Requery();
    void ClearSelection();
  }
}
