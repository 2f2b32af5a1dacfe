using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Jalvanor.JalvaNor.Framework.ToolBox.Widgets
{
    /// <summary>
    /// Border lines of a control; a PropertyGrid edits them through the BorderEditor drop-down.
    /// </summary>
    [Flags]
    [Editor(typeof(BorderEditor), typeof(UITypeEditor))]
    public enum BorderLines
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }
}
