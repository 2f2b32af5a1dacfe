namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    /// <summary>
    /// Direction in which ExtLabel draws its text.
    /// </summary>
    public enum TextDrawingMode
    {
        Horizontal,
        HorizontalFlipped,
        Vertical,
        VerticalFlipped
    }
}
